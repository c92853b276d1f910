/*
 * Drives the main screen: a clock refreshed every second, check-in and check-out buttons, and
 * checks made as the page is shown. The saved mode setting decides whether each button is enabled,
 * and with it which colors the button gets and whether its command opens a scanning page for
 * arrival or leave. On first appearance it asks the server whether the installed version needs an
 * update and, if the user agrees, opens the store listing. The clock's day name comes from the
 * culture field, which only OnAppearing assigns, while the timer starts in the constructor.
 */
using CardScanner.CustomControls;
using CardScanner.Resources.Languages;
using CardScanner.Services.CustomAlert;
using CardScanner.Utilities;
using CardScanner.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using Mopups.Services;
using System.Globalization;
using System.Text;

namespace CardScanner;
public partial class MainPageModel : BaseHRPageModel
{
    #region Properties

    #region Check In

    [ObservableProperty]
    private Color checkInBarColor;

    #endregion
    #region Check Out

    [ObservableProperty]
    private Color checkOutBarColor;

    #endregion

    [ObservableProperty]
    private Color checkInBackgroundColor;
    [ObservableProperty]
    private Color checkOutBackgroundColor;

    [ObservableProperty]
    private Color checkInFontColor;
    [ObservableProperty]
    private Color checkOutFontColor;

    [ObservableProperty]
    private string currentTime;

    [ObservableProperty]
    private string currentDate;

    #endregion
    #region Fields

    /// <summary>
    /// Created and started by InitTimer; its ticks rewrite CurrentDate and CurrentTime.
    /// </summary>
    private IDispatcherTimer? timer;

    private CultureInfo culture;

    /// <summary>
    /// Set only by a successful CheckForAppUpdate and read by OnFirstAppear; stays false when the
    /// server call fails.
    /// </summary>
    private bool appNeedsUpdate;
    private string appId;

    #endregion

    #region Constructors
    public MainPageModel()
    {
        // The clock starts with construction, before the page has appeared.
        InitTimer();

        // Save in the settings the language (2nd time). In cases that the App changes language programmatically, then in the next time the App starts will keep the sam language
        App.settingsData.SelectedLanguage = AppResources.Culture.TwoLetterISOLanguageName.Equals("el", StringComparison.InvariantCultureIgnoreCase) is false ? (int)Language.English : (int)Language.Greek;
    }
    #endregion

    #region RelayCommands

    [RelayCommand]
    void NavigateToScanNewQRCodePageForArrival()
    {
        // When the mode does not allow check-in the command does nothing. The native scanning page
        // is used only when the camera setting is Native and the device is not a Datalogic device;
        // every other case goes to ScanNewQRCodePage.
        if (CanUseCheckIn())
        {
            // Device has native support for QRCode & RFID
            if (App.settingsData.CameraViewType == (int)CameraViewType.Native && !Utils.IsDatalogicDevice())
            {
                MainThread.BeginInvokeOnMainThread(async () => await Navigation.NavigateTo(PageNames.ScanNewQRCodeWithNativePage, EmployeeAction.Arrival));
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(async () => await Navigation.NavigateTo(PageNames.ScanNewQRCodePage, EmployeeAction.Arrival));
            }
        }
    }

    [RelayCommand]
    void NavigateToScanNewBarcodePageForLeave()
    {
        // Same choice as for arrival, gated by the check-out mode and passing
        // EmployeeAction.Leave.
        if (CanUseCheckOut())
        {
            // Device has native support for QRCode & RFID
            if (App.settingsData.CameraViewType == (int)CameraViewType.Native && !Utils.IsDatalogicDevice())
            {
                MainThread.BeginInvokeOnMainThread(async () => await Navigation.NavigateTo(PageNames.ScanNewQRCodeWithNativePage, EmployeeAction.Leave));
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(async () => await Navigation.NavigateTo(PageNames.ScanNewQRCodePage, EmployeeAction.Leave));
            }
        }
    }

    [RelayCommand]
    async Task OpenUsageInstructionsPopupPage()
    {
        // The true argument asks Mopups to animate the popup as it is pushed.
        await MopupService.Instance.PushAsync(new UsageInstructionsPopupPage(new UsageInstructionsPopupPageModel()), true);
    }

    #endregion

    #region Methods

    public override async Task OnFirstAppear()
    {
        // Any exception from the update check or the dialog is logged and swallowed, so the page
        // stays usable.
        try
        {
            await CheckForAppUpdate();

            if (appNeedsUpdate)
            {
                await AskUserForUpdate();
            }
        }
        catch (Exception ex)
        {
            Serilog.Log.Error($"CardScanner - Unhandled Exception Message: {ex.Message}");
        }
    }

    public override Task OnParameterSet()
    {
        if (NavigationParameter is not null)
        {
            // Only the exact string "fromSettings" shows the success snackbar; other parameters
            // are ignored here.
            if (NavigationParameter is string strResult && strResult == "fromSettings")
            {
                // Show message that the connection with the Server succeed
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    CustomAlertHandler.DisplayCustomSnackBarAsync(AlertType.Success, AppResources.SuccessfulConnection);
                });
            }
        }

        // Check if the token is about to expire soon
        CheckTokenExpirationSoonAlert();

        // The token check runs on every parameter set, whether or not a parameter was passed.
        return base.OnParameterSet();
    }

    public override Task OnAppearing()
    {
        CheckForConnectivityIcon();

        // Setup if Check in/out are enabled or dis-ableD
        SetupCheckInOutAsEnabledOrDisabled();

        // Re-read on each appearance so the day name follows a language change made while away
        // from this page.
        culture = Utils.WhichLanguageToSet();

        return base.OnAppearing();
    }

    private void InitTimer()
    {
        timer = Application.Current!.Dispatcher.CreateTimer();
        timer.Interval = TimeSpan.FromMilliseconds(1000);
        timer.Tick += Timer_Tick;
        timer.Start();
    }

    private void Timer_Tick(object sender, EventArgs e)
    {
        DateTime now = DateTime.Now;

        StringBuilder stringBuilder = new StringBuilder();
        string name = culture.DateTimeFormat.GetDayName(now.DayOfWeek);

        // The day name comes from culture, but "d/M" is formatted with the current thread culture,
        // whose date separator replaces the '/'. With English culture and a '/' separator, a
        // Monday, 5 March gives "Monday 5/3".
        stringBuilder.Append(name).Append(' ').Append(now.ToString("d/M"));

        this.CurrentDate = stringBuilder.ToString();
        // 24-hour time without seconds, so at 1000 ms ticks the shown value changes once a minute.
        this.CurrentTime = now.ToString("HH:mm");
    }

    /// <summary>
    /// Each mode consist of 3 states, Check In(ENABLED, DISABLED) && Check Out(ENABLED, DISABLED).
    /// </summary>
    void SetupCheckInOutAsEnabledOrDisabled()
    {
        // Check In

        if (CanUseCheckIn())
        {
            // Colors are looked up by key; enabled check-in and check-out share background and
            // font keys and differ only in their bar color.
            CheckInBackgroundColor = Utils.GetColorFromColorsDictionary("CheckInOutBackgroundColorEnabled");
            CheckInFontColor = Utils.GetColorFromColorsDictionary("CheckInOutFontColorEnabled");
            CheckInBarColor = Utils.GetColorFromColorsDictionary("CheckInBarColorEnabled");
        }
        else
        {
            // Disabled check-in and check-out use identical keys, so both look the same when off.
            CheckInBackgroundColor = Utils.GetColorFromColorsDictionary("CheckInOutBackgroundColorDisabled");
            CheckInFontColor = Utils.GetColorFromColorsDictionary("CheckInOutFontColorDisabled");
            CheckInBarColor = Utils.GetColorFromColorsDictionary("CheckInOutBarColorDisabled");
        }

        // Check Out

        if (CanUseCheckOut())
        {
            CheckOutBackgroundColor = Utils.GetColorFromColorsDictionary("CheckInOutBackgroundColorEnabled");
            CheckOutFontColor = Utils.GetColorFromColorsDictionary("CheckInOutFontColorEnabled");
            CheckOutBarColor = Utils.GetColorFromColorsDictionary("CheckOutBarColorEnabled");
        }

        else
        {
            CheckOutBackgroundColor = Utils.GetColorFromColorsDictionary("CheckInOutBackgroundColorDisabled");
            CheckOutFontColor = Utils.GetColorFromColorsDictionary("CheckInOutFontColorDisabled");
            CheckOutBarColor = Utils.GetColorFromColorsDictionary("CheckInOutBarColorDisabled");
        }
    }

    /// <summary>
    /// Check-in is allowed only in the modes BothWays and OnlyCheckIn; any other mode
    /// value disables it.
    /// </summary>
    static bool CanUseCheckIn() => App.settingsData.Device3ModeType == Device3ModeType.BothWays || App.settingsData.Device3ModeType == Device3ModeType.OnlyCheckIn;
    /// <summary>
    /// Check-out is allowed only in the modes BothWays and OnlyCheckOut.
    /// </summary>
    static bool CanUseCheckOut() => App.settingsData.Device3ModeType == Device3ModeType.BothWays || App.settingsData.Device3ModeType == Device3ModeType.OnlyCheckOut;

    private void CheckTokenExpirationSoonAlert()
    {
        // Only on-premise logins are checked.
        if (App.loginType == LoginType.OnPremise)
        {
            // Warns when fewer than or exactly 10 days remain, which includes an expiry already
            // past, and no refresh token is stored. For example, expiry in 7.5 days with an empty
            // refresh token gives 7.5 <= 10 and shows the warning.
            if (!string.IsNullOrEmpty(App.tokenData.JwtExpiration.ToString()) && (App.tokenData.JwtExpiration - DateTime.Now).TotalDays <= 10 && string.IsNullOrEmpty(App.tokenData.JwtRefreshToken))
            {
                MainThread.BeginInvokeOnMainThread(() => 
                {
                    // The snackbar's action opens LoginOnPremisePage with "isRenewToken" so the
                    // user can sign in again.
                    CustomAlertHandler.DisplayCustomSnackBarAsync(AlertType.Warning, AppResources.LoginExpireSoon, 5,
                                                                  async () => await Navigation.NavigateTo(PageNames.LoginOnPremisePage, "isRenewToken"));
                });
            }
        }
    }

    async Task CheckForAppUpdate()
    {
        // The server decides from the installed version string and package name whether an update
        // is needed.
        var apiResult = await HRMobileLib.Core.Lib.CheckForAppUpdateAsync(AppInfo.Current.VersionString, AppInfo.Current.PackageName);

        if ((apiResult.Success == true) && (apiResult.Data is not null))
        {
            // appId is stored here and handed to OpenAppStorePage.
            appNeedsUpdate = apiResult.Data.AppNeedsUpdate;
            appId = apiResult.Data.AppId;
        }
        else
        {
            // On failure, or on success without data, both fields keep their earlier values and
            // only a log entry is written.
            Serilog.Log.Error($"CardScanner - Unhandled Exception Message: {apiResult.ErrorMessage}");
        }
    }

    async Task AskUserForUpdate()
    {
        // The completion source lets this method await the answer of a dialog that must run on the
        // main thread.
        var tcs = new TaskCompletionSource<bool>();

        MainThread.BeginInvokeOnMainThread(async () =>
        {
            var answer = await (Application.Current?.MainPage).DisplayAlert(AppResources.UpdateAppTitle, AppResources.UpdateAppDesc, AppResources.UpdateAppOk, AppResources.UpdateAppCancel);
            // DisplayAlert returns true when the accept button, UpdateAppOk, is pressed.
            tcs.SetResult(answer);
        });

        if (await tcs.Task)
        {
            await OpenAppStorePage(appId);
        }
    }

    async Task OpenAppStorePage(string appId)
    {
        // The Play Store listing address is built from the installed package name.
        string url = "https://play.google.com/store/apps/details?id=" + $"{AppInfo.Current.PackageName}";

        await Launcher.OpenAsync(new Uri(url));
    }

    #endregion
}
