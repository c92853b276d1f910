/*
 * JSON flag under isAuthorized, which stays false when the key is missing.
 */
using Newtonsoft.Json;

namespace HRMobileAPIs.DTO.HRAPI
{
    public class ExtraDeviceResponseIsAuthorize
    {
        [JsonProperty(PropertyName = "isAuthorized")]
        public bool IsAuthorized { get; set; }
    }
}
