/*
 * JSON flag under needsDeviceCheck, which is false when the key is absent.
 */
using Newtonsoft.Json;

namespace HRMobileAPIs.DTO.HRAPI
{
    public class ExtraCheckToAuthorize
    {
        [JsonProperty(PropertyName = "needsDeviceCheck")]
        public bool NeedsDeviceCheck { get; set; }
    }
}
