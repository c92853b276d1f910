/*
 * JSON pair of an access token and a refresh string under the keys token and refresh, the same two
 * values LoginResponse holds.
 */
using Newtonsoft.Json;

namespace HRMobileAPIs.DTO.HRAPI
{
    public class ApiRefreshTokenDataOnPremise
    {
        [JsonProperty(PropertyName = "token")]
        public string Token { get; set; }

        [JsonProperty(PropertyName = "refresh")]
        public string Refresh { get; set; }
    }
}
