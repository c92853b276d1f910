/*
 * Offers a forgiving type conversion and an update check that chains the App Store lookup with the
 * version comparison.
 */
namespace HRMobileLib.Core;
using HRMobileLib;
using HRMobileLib.Models;
using System;
using System.Threading.Tasks;

public static class Lib
{
    public static T? GetValueGeneric<T, R>(R value)
    {
        try
        {
            // Null gives default and so does a failed cast, but other conversion errors, such as a
            // format failure, are not caught here.
            return value == null ? default : (T)Convert.ChangeType(value!, typeof(T));
        }
        catch (InvalidCastException)
        {
            return default;
        }
    }



    public static async Task<ApiResult<AppVersionInfo>> CheckForAppUpdateAsync(string currentVersion, string bundleIdentifier)
    {
        var appUpdateChecker = new AppUpdateChecker();

        var versionResult = await appUpdateChecker.GetAppVersionFromItunesAsync(bundleIdentifier);

        // AppNeedsUpdate is set only after a successful lookup with a non-empty version. A success
        // that lacks a version comes back as a failure with a null message.
        if (versionResult.Success && versionResult.Data != null && !string.IsNullOrEmpty(versionResult.Data.Version))
        {
            versionResult.Data.AppNeedsUpdate = appUpdateChecker.CompareAppVersions(currentVersion, versionResult.Data.Version!);
            return new ApiResult<AppVersionInfo>
            {
                Success = true,
                Data = versionResult.Data
            };
        }

        return new ApiResult<AppVersionInfo>
        {
            Success = false,
            ErrorMessage = versionResult.ErrorMessage
        };
    }
}
