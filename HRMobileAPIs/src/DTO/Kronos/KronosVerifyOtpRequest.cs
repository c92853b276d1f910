/*
 * OTP verification body in which RememberMe defaults to true, so it serializes as true unless a
 * caller sets it.
 */
using Newtonsoft.Json;

namespace HRMobileAPIs.DTO.Kronos
{
    public class KronosVerifyOtpRequest
    {
        [JsonProperty(PropertyName = "token")]
        public string Token { get; set; }

        [JsonProperty(PropertyName = "rememberMe")]
        public bool RememberMe { get; set; } = true;
    }
}
