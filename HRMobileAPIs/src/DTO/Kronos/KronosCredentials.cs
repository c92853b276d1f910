/*
 * Credentials body with lowercase JSON keys. ItemFamilyAppIdentifier defaults to "CTA" and Domain
 * defaults to 0, so both serialize with those values unless a caller changes them.
 */
using Newtonsoft.Json;

namespace HRMobileAPIs.DTO.Kronos
{
    public class KronosCredentials
    {
        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        [JsonProperty(PropertyName = "password")]
        public string Password { get; set; }

        [JsonProperty(PropertyName = "itemFamilyAppIdentifier")]
        public string ItemFamilyAppIdentifier { get; set; } = "CTA";

        [JsonProperty(PropertyName = "domain")]
        public int Domain { get; set; } = 0;
    }
}
