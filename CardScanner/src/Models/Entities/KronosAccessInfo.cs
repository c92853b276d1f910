/*
 * Holds a JWT with its refresh token and their expiry times, account flags, subscriptions and
 * two-factor fields, shaped for Newtonsoft.Json.
 */
using CardScanner.Models.LocalStorage;
using Newtonsoft.Json;

namespace CardScanner.Models.Entities
{
    public class KronosAccessInfo
    {
        public string Jwt { get; set; }
        public DateTime? JwtExpiration { get; set; }
        public string JwtRefreshToken { get; set; }
        public DateTime? JwtRefreshTokenExpiration { get; set; }
        public bool IsMerchant { get; set; }
        public bool IsSandbox { get; set; }
        public List<SubscriptionData> Subscriptions { get; set; }

        /// <summary>
        /// JsonProperty fixes the JSON name, so these three properties map to the given camel-case
        /// keys whatever the C# property is called.
        /// </summary>
        [JsonProperty("twoFactorAuthenticationEnabled")]
        public bool ΤwoFactorAuthenticationEnabled { get; set; }

        [JsonProperty("authorizationCode")]
        public string ΑuthorizationCode { get; set; }

        [JsonProperty("twoFactorRecipient")]
        public string ΤwoFactorRecipient { get; set; }
    }
}
