/*
 * Static helpers for navigation reset, logout, device detection, and turning HTTP status codes
 * into check-in outcomes and alert tuples. They also parse scanned QR text into an Employee and
 * choose the UI culture. Several methods share static state on App, chiefly loginType and
 * settingsData, and Preferences keys such as LoginType and IsJOYADevice. LogOutActionAsync sets
 * loginType to LogedOut. After that, WhichLanguageToSet takes the device culture and GetStatus no
 * longer applies its SSO-only rules.
 */
using System.Net;
using CardScanner.Resources.Languages;
using CardScanner.Services.Functional;
using HRMobileAPIs.Entities;
using Microsoft.Extensions.DependencyInjection;
using Serilog;

namespace CardScanner.Utilities;

public static class Utils
{
    public const string TargetApiVersionCompare = "1.4.0.0";
    public const string DbFileName = "CardScanner.db3";
    public const string SupportEmail = "support@vendor.example";

    /// <summary>
    /// Replaces the main page with a new NavigationPage rooted at the container-resolved selection
    /// page, so the earlier stack is dropped rather than cleaned. The bar takes the BackgroundColor
    /// resource, or white if that key is missing.
    /// </summary>
    public static void GoSelectionPage()
    {
        LoginSelectionTypePage loginSelectionPage = App.ServiceProvider.GetService<LoginSelectionTypePage>();
        Application.Current.MainPage = new NavigationPage(loginSelectionPage);
        (Application.Current.MainPage as NavigationPage).BarBackgroundColor = Application.Current.Resources.TryGetValue("BackgroundColor", out object backColor) ? (Color)backColor : Colors.White;
        (Application.Current.MainPage as NavigationPage).BarTextColor = Colors.Black;
    }

    public static void CleanNavigationStack()
    {
        // ToList copies the stack first, since removing pages while enumerating the live stack
        // would fail. The current page stays: it cannot be removed while it is also the root.
        foreach (Page page in Application.Current.MainPage.Navigation.NavigationStack.SkipLast(1).ToList())
        {
            Application.Current.MainPage.Navigation.RemovePage(page);
        }
    }

    public static async Task LogOutActionAsync()
    {
        // LoginType is reset before cleanup, so it stays LogedOut even if data or logo deletion
        // throws.
        Preferences.Set("LoginType", (int)LoginType.LogedOut);
        App.loginType = LoginType.LogedOut;
        try
        {
            // DeleteData runs first, so if it throws, logo deletion is skipped. Failures are only
            // logged, so the returned task completes normally with the login state already reset.
            await App.startUpApplicationService.DeleteData();
            App.ServiceProvider.GetService<ILogoService>().DeleteLogoFromDevice();
        }
        catch (Exception ex)
        {
            Log.Error(ex, $"CardScanner - LogOutActionAsync Message: {ex.Message} -Inner Exception: {ex.InnerException} - Stack Trace: {ex.StackTrace}");
        }
    }

    public static string GetDBPath() => Path.Combine(FileSystem.AppDataDirectory, DbFileName);
    /// <summary>
    /// Formats RGB as two uppercase hex digits each and drops alpha: R=255, G=128, B=0 gives
    /// #FF8000.
    /// </summary>
    public static string HexConverter(System.Drawing.Color c) => "#" + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2");

    /// <summary>
    /// Swaps Back and Front; any other value falls back to Front.
    /// </summary>
    public static CameraType ReverseCamera(CameraType cameraType)
    {
        return cameraType switch
        {
            CameraType.Back => CameraType.Front,
            CameraType.Front => CameraType.Back,
            _ => CameraType.Front
        };
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so OK is success for every login type while Accepted
    /// counts only under SSO. A 409 asks for confirmation and a 405 fails for everyone; 406, 400,
    /// 401 and 403 fail only under SSO. Anything else, including those four codes outside SSO or
    /// any 5xx, is Pending.
    /// </summary>
    public static CheckInStatus GetStatus(HttpStatusCode httpStatusCode)
    {
        if (httpStatusCode == HttpStatusCode.OK || httpStatusCode == HttpStatusCode.Accepted && App.loginType == LoginType.SSO)
            return CheckInStatus.Success;
        else if (httpStatusCode == HttpStatusCode.Conflict) // 409
            return CheckInStatus.NeedsConfirmation;
        else if (httpStatusCode == HttpStatusCode.MethodNotAllowed ||
                (App.loginType == LoginType.SSO && httpStatusCode == HttpStatusCode.NotAcceptable) ||
                (App.loginType == LoginType.SSO && httpStatusCode == HttpStatusCode.BadRequest) ||
                (App.loginType == LoginType.SSO && httpStatusCode == HttpStatusCode.Unauthorized) ||
                (App.loginType == LoginType.SSO && httpStatusCode == HttpStatusCode.Forbidden))
            return CheckInStatus.Failure;
        else
            return CheckInStatus.Pending;
    }

    /// <summary>
    /// Int extension that builds a countdown label from the localized Cancel text; 5 gives that
    /// text followed by (5).
    /// </summary>
    public static string ConvertRemainingTimeToFullText(this int remainingTime)
    {
        return $"{AppResources.Cancel} ({remainingTime})";
    }

    public static bool HasInternetAccess() => Connectivity.NetworkAccess == NetworkAccess.Internet;

    /// <summary>
    /// Arms are tried in order, so the four specific codes win over the 4xx range: 401 gives
    /// NoRightToAccessTheServer, while 403 falls into the range and gives AccessErrorCallingServer.
    /// Any 5xx gives ServerCommunicationError, 200 gives an empty string, and anything else, such
    /// as 302, gives AnErrorOccurred.
    /// </summary>
    public static string GetHttpErrorMsgByStatus(HttpStatusCode httpStatusCode)
    {
        var httpNumberCode = (int)httpStatusCode;
        return httpNumberCode switch
        {
            (int)HttpStatusCode.Unauthorized => AppResources.NoRightToAccessTheServer,
            (int)HttpStatusCode.NotFound => AppResources.AccessErrorServerAddress,
            (int)HttpStatusCode.MethodNotAllowed => AppResources.IncorrectStatementDetails,
            (int)HttpStatusCode.NotAcceptable => AppResources.ErrorPayrollProgram,
            >= 400 and <= 499 => AppResources.AccessErrorCallingServer,
            >= 500 and <= 599 => AppResources.ServerCommunicationError,
            (int)HttpStatusCode.OK => string.Empty,
            _ => AppResources.AnErrorOccurred
        };
    }

    /// <summary>
    /// The tuple holds the alert type, message, button caption and the endpoint passed through. A
    /// 401 reports incorrect login details, 403 and 405 report an expired login with ErrorAndExit,
    /// and any other code reports a connection error.
    /// </summary>
    public static Tuple<AlertType, string, string, string> ShowErrorHttp(HttpStatusCode httpStatusCode, string endPoint = "")
    {
        if (httpStatusCode == HttpStatusCode.Unauthorized)
            return new Tuple<AlertType, string, string, string>(AlertType.Error, AppResources.IncorrectLoginInformation, "ΟΚ", endPoint);
        else if (httpStatusCode == HttpStatusCode.Forbidden || httpStatusCode == HttpStatusCode.MethodNotAllowed)
            return new Tuple<AlertType, string, string, string>(AlertType.ErrorAndExit, AppResources.LoginExpired, "ΟΚ", endPoint);
        return new Tuple<AlertType, string, string, string>(AlertType.Error, AppResources.ErrorConnectingToTheServer, "ΟΚ", endPoint);
    }

    /// <summary>
    /// Same tuple shape as ShowErrorHttp, with a caller-supplied message and a fixed alert type.
    /// </summary>
    public static Tuple<AlertType, string, string, string> ShowErrorMsg(string errorMsg, string endPoint = "") => new Tuple<AlertType, string, string, string>(AlertType.Error, errorMsg, "ΟΚ", endPoint);
    public static Tuple<AlertType, string, string, string> ShowInfoMsg(string infoMsg, string endPoint = "") => new Tuple<AlertType, string, string, string>(AlertType.Info, infoMsg, "ΟΚ", endPoint);
    public static Tuple<AlertType, string, string, string> ShowWarningMsg(string warningMsg, string endPoint = "") => new Tuple<AlertType, string, string, string>(AlertType.Warning, warningMsg, "ΟΚ", endPoint);

    /// <summary>
    /// Returns null when the key is missing or its value is not a Color.
    /// </summary>
    public static Color GetColorFromColorsDictionary(string colorKey)
    {
        Application.Current.Resources.TryGetValue(colorKey, out var keyValue);
        return keyValue is Color color ? color : null;
    }

    /// <summary>
    /// Detection runs once: -1 in Preferences means undecided, and the result is stored as 1 or 0,
    /// so later calls skip the display check. The check needs a display under 500 wide and 900
    /// high. Portrait also requires the Phone idiom, while landscape accepts Phone or Unknown.
    /// </summary>
    public static bool IsJOYADevice()
    {
        var isJoya = Preferences.Get("IsJOYADevice", -1);
        var result = isJoya switch
        {
            -1 => (DeviceDisplay.MainDisplayInfo.Width < 500
            && DeviceDisplay.MainDisplayInfo.Height < 900
            && DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Portrait &&
            DeviceInfo.Idiom == DeviceIdiom.Phone)
            || (DeviceDisplay.MainDisplayInfo.Width < 500
            && DeviceDisplay.MainDisplayInfo.Height < 900
            && DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape &&
            (DeviceInfo.Idiom == DeviceIdiom.Phone || DeviceInfo.Idiom == DeviceIdiom.Unknown)),
            _ => isJoya == 1
        };
        Preferences.Set("IsJOYADevice", result ? 1 : 0);
        return result;
    }

    public static bool IsDatalogicDevice()
    {
        string manufacturer = DeviceInfo.Current.Manufacturer;
        string model = DeviceInfo.Current.Model;

        // Exact, case-sensitive match on both manufacturer and model, with no display check,
        // unlike IsJOYADevice.
        return manufacturer == "Datalogic" && model == "Joya Touch A6";
    }

    public static int CompareHRAPIVersions(string currentVersion, string targetVersion)
    {
        if (!string.IsNullOrEmpty(currentVersion) && currentVersion != "0")
        {
            var version1 = new Version(currentVersion);
            Version version2 = new(targetVersion);
            return version1.CompareTo(version2);
        }
        return 0;
    }

    /// <summary>
    /// Keeps the text after the first '|', or the whole string when there is none, since IndexOf
    /// then returns -1. It expects exactly four ';'-separated key:value items; any other count
    /// returns null. Keys nm, ln, afm and id fill the matching Employee fields, and other keys are
    /// ignored. Any exception while slicing, such as an item without ':', is logged and also gives
    /// null.
    /// </summary>
    public static Employee DeserializeQRCodeText(string barcodeString)
    {
        Employee employee = new Employee();
        try
        {
            int pipeIndex = barcodeString.IndexOf("|");
            string jsonpart = barcodeString.Substring(pipeIndex + 1);

            string[] dataLogicAttributesArray = jsonpart.Split(';');
            if (dataLogicAttributesArray.Length == 4)
            {
                List<KeyValuePair<string, string>> colonKeyValuePairsList = [];
                foreach (var item in dataLogicAttributesArray)
                {
                    KeyValuePair<string, string> objBeforeColonKeyValuePair = new(barcodeString[..barcodeString.IndexOf(":")], barcodeString[(barcodeString.IndexOf(":") + 1)..]);
                    colonKeyValuePairsList.Add(objBeforeColonKeyValuePair);
                    var keyJsonPart = item[..item.IndexOf(":")];
                    var valJsonPart = item[(item.IndexOf(":") + 1)..];
                    switch (keyJsonPart)
                    {
                        case "nm":
                            employee.nm = valJsonPart;
                            break;
                        case "ln":
                            employee.ln = valJsonPart;
                            break;
                        case "afm":
                            employee.afm = valJsonPart;
                            break;
                        case "id":
                            employee.id = valJsonPart;
                            break;
                    }
                }
            }
            else
                employee = null!;

            return employee;
        }
        catch (Exception ex)
        {
            employee = null!;
            Log.Error(ex, $"CardScanner - Scanning QR Message: {ex.Message} -Inner Exception: {ex.InnerException} - Stack Trace: {ex.StackTrace}");
        }
        return employee;
    }

    public static System.Globalization.CultureInfo WhichLanguageToSet()
    {
        // A logged-out app takes the language from the device culture and saves it without awaiting;
        // other login types keep the stored choice.
        if (App.loginType == LoginType.LogedOut)
        {
            Language selectedLanguage = System.Globalization.CultureInfo.CurrentCulture.Name == "el-GR"
                ? Language.Greek
                : Language.English;
            App.settingsData.SelectedLanguage = (int)selectedLanguage;
            _ = App.startUpApplicationService.AddSettingsData(App.settingsData);
        }
        // Only Greek maps to el-GR; any other stored value falls back to en-US.
        System.Globalization.CultureInfo culture = App.settingsData.SelectedLanguage == (int)Language.Greek
            ? new System.Globalization.CultureInfo("el-GR")
            : new System.Globalization.CultureInfo("en-US");
        // Setting AppResources.Culture makes later AppResources lookups use this culture instead
        // of the thread's UI culture.
        AppResources.Culture = culture;
        return culture;
    }

    /// <summary>
    /// True only for portrait phones whose display width is under 1000.
    /// </summary>
    public static bool IsPhoneAndUnder1000px()
    {
        if (DeviceDisplay.MainDisplayInfo.Width < 1000
                && DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Portrait &&
                DeviceInfo.Idiom == DeviceIdiom.Phone)
            return true;
        return false;
    }

    #region Properties
    /// <summary>
    /// Static initializers run in textual order, so CardScannerFilePath is set before FileLogoPath
    /// reads it. If FileLogoPath were moved above it, it would read null and take the empty string.
    /// </summary>
    private static readonly string CardScannerFilePath = $"{FileSystem.CacheDirectory}/CardScannerFiles";
    public static string FileLogoPath = CardScannerFilePath ?? "";
    #endregion

}
