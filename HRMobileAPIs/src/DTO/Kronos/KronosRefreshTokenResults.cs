/*
 * Token bundle returned by a refresh call: a JWT and a refresh token, each with a nullable expiry,
 * plus account flags and two-factor details. Both expiries stay null when their keys are absent.
 */
using Newtonsoft.Json;
using System;

namespace HRMobileAPIs.DTO.Kronos
{
    public class KronosRefreshTokenResults
    {
        [JsonProperty(PropertyName = "jwt")]
        public string Jwt { get; set; }

        [JsonProperty(PropertyName = "jwtExpiration")]
        public DateTime? JwtExpiration { get; set; }

        [JsonProperty(PropertyName = "jwtRefreshToken")]
        public string JwtRefreshToken { get; set; }

        [JsonProperty(PropertyName = "jwtRefreshTokenExpiration")]
        public DateTime? JwtRefreshTokenExpiration { get; set; }

        [JsonProperty(PropertyName = "isMerchant")]
        public bool IsMerchant { get; set; }

        [JsonProperty(PropertyName = "isSandbox")]
        public bool IsSandbox { get; set; }

        /// <summary>
        /// The name starts with a Greek capital tau, so C# code must use that letter, though the
        /// JSON key is not affected.
        /// </summary>
        [JsonProperty(PropertyName = "twoFactorAuthenticationEnabled")]
        public bool ΤwoFactorAuthenticationEnabled { get; set; }

        /// <summary>
        /// The leading Α is a Greek capital alpha, while JsonProperty keeps the JSON key as
        /// authorizationCode.
        /// </summary>
        [JsonProperty(PropertyName = "authorizationCode")]
        public string ΑuthorizationCode { get; set; }

        /// <summary>
        /// The leading Τ is a Greek tau, as in ΤwoFactorAuthenticationEnabled.
        /// </summary>
        [JsonProperty(PropertyName = "twoFactorRecipient")]
        public string ΤwoFactorRecipient { get; set; }
    }
}
