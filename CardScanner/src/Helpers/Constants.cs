/*
 * Holds the settable clocking gateway address that ServerData assigns for SSO logins.
 */
using HRMobileAPIs.DTO.Kronos;

namespace CardScanner.Helpers
{
    public static class Constants
    {
        public static string ClockingEndPoint { get; set; } = "https://clocking-gateway-api.vendor.example";
    }
}
