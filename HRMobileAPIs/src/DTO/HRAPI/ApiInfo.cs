/*
 * JSON shape that carries the API version string under the key apiVersion.
 */
using Newtonsoft.Json;

namespace HRMobileAPIs.DTO.HRAPI
{
    public class ApiInfo
    {
        [JsonProperty(PropertyName = "apiVersion")]
        public string ApiVersion { get; set; }
    }
}
