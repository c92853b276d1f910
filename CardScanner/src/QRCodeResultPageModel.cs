/*
 * Turns a NavDataObject from the scan flow into the result screen. OnParameterSet fills the bound
 * texts, colour and animation from the employee action, the server reply and the check status. The
 * NavigateToMainOrToScan command then hands off to DecideWhereToNavigate, which passes on the same
 * EmployeeAction so that a quick-mode scan repeats it.
 */
using CardScanner.Models.Navigation;
using CardScanner.Resources.Languages;
using CardScanner.Utilities;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace CardScanner;

/// <summary>
/// Shows the outcome of one check (success, failure or pending) from the NavDataObject it is given,
/// then leads back to the main page or, in quick mode, to scanning.
/// </summary>
public partial class QRCodeResultPageModel : BaseHRPageModel
{
    #region -- Hold Values --
    private EmployeeAction _employeeAction;
    #endregion

    #region -- Observable Properties --
    [ObservableProperty] private string scanningResult;
    [ObservableProperty] private string arrivalOrWithdrawalResult;
    [ObservableProperty] private string lottieIconSource;
    /// <summary>
    /// JOYA devices get a 100-unit animation, and every other device gets 200.
    /// </summary>
    [ObservableProperty] private double animationViewHeightRequest = App.IsJOYADevice ? 100 : 200;
    [ObservableProperty] private string employeeFullName;
    [ObservableProperty] private Color successOrFailColor;
    [ObservableProperty] private bool showError;
    [ObservableProperty] private string errorMessage;
    [ObservableProperty] private string employeeActionText;
    [ObservableProperty] private string checkInOutTime;
    [ObservableProperty] private string checkInOutDate;
    #endregion

    #region -- Overrides --
    /// <summary>
    /// Any parameter other than a NavDataObject leaves every field at its default.
    /// </summary>
    public override Task OnParameterSet()
    {
        if (NavigationParameter is NavDataObject navDataObject)
        {
            _employeeAction = navDataObject.EmployeeAction;
            var data = navDataObject.PostResult?.Data;

            ArrivalOrWithdrawalResult = _employeeAction == EmployeeAction.Arrival ? AppResources.Attendance : AppResources.Withdrawal;
            EmployeeActionText = _employeeAction == EmployeeAction.Arrival ? AppResources.AttendanceAtWork : AppResources.WithdrawalFromWork;
            // The name from the server reply wins; when it is null or empty, the name read from
            // the QR code is shown.
            EmployeeFullName = string.IsNullOrEmpty(data?.name) ? navDataObject.EmployeeFullNameFromQrCode : data.name;

            // The server's time dt is used only for OutWithInRange when a reply exists; every
            // other case shows the device's own timestamp of the check.
            var checkTime = navDataObject.checkInStatus == CheckInStatus.OutWithInRange && data != null ? data.dt : navDataObject.DeviceTimestampCheck;
            CheckInOutTime = checkTime.ToString("HH:mm");
            // Localised day name, then day and month without leading zeros. For example, a Tuesday
            // 5 March in English gives "Tuesday 5/3", with "/" taking the current culture's date
            // separator.
            CheckInOutDate = Utils.WhichLanguageToSet().DateTimeFormat.GetDayName(checkTime.DayOfWeek) + " " + checkTime.ToString("d/M");

            if (navDataObject.Success)
            {
                ScanningResult = AppResources.StatementSuccessful;
                LottieIconSource = "success.json";
                SuccessOrFailColor = Utils.GetColorFromColorsDictionary("SuccessColor");
                ShowError = false;
            }
            else if (navDataObject.checkInStatus == CheckInStatus.Pending || navDataObject.checkInStatus == CheckInStatus.NoNetwork)
            {
                // A Pending check is kept and sent again by the sync; with no result at all nothing
                // was kept.
                ScanningResult = AppResources.StatementPending;
                LottieIconSource = "warning.json";
                SuccessOrFailColor = Utils.GetColorFromColorsDictionary("WarningColor");
                ShowError = true;
                ErrorMessage = navDataObject.checkInStatus == CheckInStatus.Pending ? AppResources.NoInternetConnection : AppResources.ServerCouldNotBeContacted;
            }
            else
            {
                ScanningResult = AppResources.StatementFailure;
                LottieIconSource = "error.json";
                SuccessOrFailColor = Utils.GetColorFromColorsDictionary("ErrorColor");
                ShowError = true;
                // Invalid QR and foreign-company cases get fixed texts. Otherwise the first
                // non-null of the reply message, REST title, API error title and error text is
                // used; if all are null, the message is null.
                ErrorMessage = navDataObject.NavDataModes switch
                {
                    NavDataModes.NotValidQRCode => AppResources.InvalidQR,
                    NavDataModes.InvalidData => AppResources.NotBelongToTheCompany,
                    _ => data?.message ?? navDataObject.PostResult?.RestObjectResult?.title ?? navDataObject.PostResult?.ApiErrors?.Title ?? navDataObject.PostResult?.ErrorMsg
                };
            }
        }

        return base.OnParameterSet();
    }
    #endregion

    #region -- Commands --
    [RelayCommand]
    private async Task NavigateToMainOrToScan()
    {
        await DecideWhereToNavigate();
    }
    #endregion

    #region -- Methods --
    /// <summary>
    /// Without quick mode the main page follows; in quick mode scanning resumes with the same action
    /// (CameraViewType.Native selects the native scanner page, except on a Datalogic device).
    /// </summary>
    public async Task DecideWhereToNavigate()
    {
        // Only this branch sets App.isFirstTime before the main page is shown.
        if (!App.settingsData.IsQuickModeEnabled)
        {
            App.isFirstTime = true;
            await Navigation.NavigateTo("//MainPage");
        }
        else if (App.settingsData.CameraViewType == (int)CameraViewType.Native && !Utils.IsDatalogicDevice())
        {
            await Navigation.NavigateTo("//MainPage/ScanNewQRCodeWithNativePage", _employeeAction);
        }
        else
        {
            await Navigation.NavigateTo("//MainPage/ScanNewQRCodePage", _employeeAction);
        }
    }
    #endregion
}
