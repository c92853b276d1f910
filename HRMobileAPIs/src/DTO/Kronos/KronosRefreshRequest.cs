/*
 * Refresh body that pairs the current token with its refresh token under the keys token and
 * refreshToken.
 */
using Newtonsoft.Json;

namespace HRMobileAPIs.DTO.Kronos
{
    public class KronosRefreshRequest
    {
        [JsonProperty(PropertyName = "token")]
        public string Token { get; set; }

        [JsonProperty(PropertyName = "refreshToken")]
        public string RefreshToken { get; set; }
    }
}
