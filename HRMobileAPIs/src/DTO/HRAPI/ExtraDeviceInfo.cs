/*
 * JSON shape that carries a device identifier under the key deviceId.
 */
using Newtonsoft.Json;

namespace HRMobileAPIs.DTO.HRAPI
{
    public class ExtraDeviceInfo
    {
        [JsonProperty(PropertyName = "deviceId")]
        public string DeviceId { get; set; }
    }
}
