/*
 * JSON shape that carries a logo string under the key logo.
 */
using Newtonsoft.Json;

namespace HRMobileAPIs.DTO.HRAPI
{
    public class ApiLogo
    {
        [JsonProperty(PropertyName = "logo")]
        public string Logo { get; set; }
    }
}
