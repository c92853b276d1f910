/*
 * Looks up a bundle's published version through the App Store lookup service and decides whether
 * an installed version is older. GetAppVersionFromItunesAsync returns every outcome as an
 * ApiResult, including exceptions, instead of throwing. CompareAppVersions is a separate pure
 * check run on the returned version string. The static LookupUrl is shared by all instances.
 */
namespace HRMobileLib;

using HRMobileLib.Models;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;

public class AppUpdateChecker
{
    /// <summary>
    /// Store lookup address; settable so a host can point it elsewhere.
    /// </summary>
    public static string LookupUrl { get; set; } = "https://itunes.apple.com/lookup";

    public async Task<ApiResult<AppVersionInfo>> GetAppVersionFromItunesAsync(string bundleIdentifier)
    {
        // The bundle identifier goes into the query as given, and the country parameter is fixed.
        var apiUrl = $"{LookupUrl}?bundleId={bundleIdentifier}&country=gr";

        using HttpClient client = new();
        try
        {
            HttpResponseMessage response = await client.GetAsync(apiUrl);

            if (!response.IsSuccessStatusCode)
                return new ApiResult<AppVersionInfo>
                {
                    Success = false,
                    ErrorMessage = $"Failed to retrieve app version info. HTTP Status: {response.StatusCode}"
                };

            string jsonResponse = await response.Content.ReadAsStringAsync();
            AppStoreData? appStoreData = JsonConvert.DeserializeObject<AppStoreData>(jsonResponse);

            // A null body, a missing results array and an empty array all lead to the no-results
            // failure; otherwise only the first entry is used.
            if (appStoreData?.Results?.Length > 0)
            {
                var versionInfo = new AppVersionInfo
                {
                    Version = appStoreData.Results[0].Version,
                    AppId = appStoreData.Results[0].AppId.ToString()
                };

                return new ApiResult<AppVersionInfo>
                {
                    Success = true,
                    Data = versionInfo
                };
            }

            return new ApiResult<AppVersionInfo>
            {
                Success = false,
                ErrorMessage = "No results found in the App Store response."
            };
        }
        catch (Exception ex)
        {
            // Network, timeout and JSON errors all end here and are reported through the message
            // rather than thrown.
            return new ApiResult<AppVersionInfo>
            {
                Success = false,
                ErrorMessage = "An error occurred: " + ex.Message
            };
        }
    }

    /// <summary>
    /// Returns true only when current is strictly lower than latest, and false for empty or
    /// unparsable input. For example, "1.2" against "1.10" compares minor 2 with 10, so the result
    /// is true. A one-part string such as "2" fails to parse.
    /// </summary>
    public bool CompareAppVersions(string currentVersion, string latestVersion)
    {
        try
        {
            if (string.IsNullOrEmpty(currentVersion) || string.IsNullOrEmpty(latestVersion))
                return false;

            bool currentVersionParsed = System.Version.TryParse(currentVersion, out System.Version? parsedCurrentVersion);
            bool latestVersionParsed = System.Version.TryParse(latestVersion, out System.Version? parsedLatestVersion);

            if (!currentVersionParsed || parsedCurrentVersion == null || !latestVersionParsed || parsedLatestVersion == null)
                return false;

            // Compare the versions
            return parsedCurrentVersion.CompareTo(parsedLatestVersion) < 0;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
