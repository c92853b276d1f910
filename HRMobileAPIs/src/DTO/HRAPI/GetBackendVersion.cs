/*
 * JSON shape that carries the backend version string under backendVersion.
 */
using Newtonsoft.Json;

namespace HRMobileAPIs.DTO.HRAPI
{
    public class GetBackendVersion
    {
        [JsonProperty(PropertyName = "backendVersion")]
        public string BackendVersion { get; set; }
    }
}
