/*
 * Scans QR codes to record an employee's arrival or departure. The constructor caches camera,
 * device and confirmation settings. Outside quick mode, it also starts a one-second dispatcher
 * timer that counts down from 30: at 10 it offers Settings in a snackbar, and at 0 it returns to
 * MainPage. The action comes from the navigation parameter or the switch commands. `OnScanResult`
 * decodes the QR text into `_employee`, then on the main thread either opens the confirmation page
 * or calls `CheckInOutAsync` for a matching id. A non-matching or undecodable code goes to
 * `QRCodeResultPage` with a failure mode.
 */
using CardScanner.Models.Navigation;
using CardScanner.Services.CustomAlert;
using CardScanner.Utilities;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using HRMobileAPIs.Entities;
using ZXing.Net.Maui;

namespace CardScanner;

public partial class ScanNewQRCodePageModel : BaseHRPageModel
{
    /// <summary>
    /// This is read from settings only at construction, so a settings change takes effect only in a
    /// new instance.
    /// </summary>
    private bool _mustShowIntermediateConfirmationPage = false;
    /// <summary>
    /// Seconds left before the idle return. It is decremented once per timer tick.
    /// </summary>
    private int remainingTimeForCancelScanningBecauseOfIdleTime;
    /// <summary>
    /// Replaced by every scan's decode result. Null is treated as an invalid QR code in
    /// `DecideWhereToNavigateAsync`.
    /// </summary>
    private Employee _employee = null;
    private bool _isBackCameraEnabledFirst;
    /// <summary>
    /// Created only when quick mode is off. `OnDisappearing` re-reads the same setting to decide
    /// whether to stop the timer.
    /// </summary>
    private IDispatcherTimer timer;

    public bool IsDatalogicDevice;

    public bool IsFrontCameraScanning;
    public bool ShowBackCamera;

    /// <summary>
    /// Holds the enum's default until `OnParameterSet` or a switch command assigns it.
    /// </summary>
    private EmployeeAction EmployeeAction { get; set; }

    [ObservableProperty]
    private string employeeActionText;

    [ObservableProperty]
    private bool isArrival;

    [ObservableProperty]
    private bool isDeparture;

    [ObservableProperty]
    private bool isFlashLightEnabled;

    [ObservableProperty]
    private bool isBackCameraScanning;

    [ObservableProperty]
    private bool isGenericDevice;

    #region Constructor

    /// <summary>
    /// Flags are cached before the timer starts, and the connectivity icon is checked once per
    /// construction.
    /// </summary>
    public ScanNewQRCodePageModel()
    {
        InitializeFieldsAndCachedFlags();
        CheckForConnectivityIcon();
        if (!App.settingsData.IsQuickModeEnabled)
        {
            // Return to MainPage if idle for 30 seconds
            InitTimer();
        }
    }

    #endregion

    #region Methods

    public override Task OnParameterSet()
    {
        FromMainPageAction();
        return base.OnParameterSet();
    }

    private void InitializeFieldsAndCachedFlags()
    {
        _employee = new Employee();
        // For example, a true setting gives back-camera scanning true, front-camera scanning false
        // and `ShowBackCamera` true; a false setting inverts all three.
        _isBackCameraEnabledFirst = App.settingsData.IsBackCameraEnabledFirst;
        IsBackCameraScanning = _isBackCameraEnabledFirst;
        IsFrontCameraScanning = !_isBackCameraEnabledFirst;
        ShowBackCamera = _isBackCameraEnabledFirst;
        IsDatalogicDevice = Utils.IsDatalogicDevice();
        // As the negation of `IsDatalogicDevice`, exactly one of the two device flags is true.
        IsGenericDevice = !IsDatalogicDevice;
        _mustShowIntermediateConfirmationPage = App.settingsData.MustShowIntermediateConfirmationPage;
    }

    public override Task OnDisappearing()
    {
        // The check reads the live setting, not a value cached at construction.
        if (!App.settingsData.IsQuickModeEnabled)
        {
            timer.Stop();
        }

        return base.OnDisappearing();
    }

    #endregion

    #region Private Methods

    private void FromMainPageAction()
    {
        // A parameter of any other type leaves the action and text unchanged.
        if (NavigationParameter is EmployeeAction employeeAction)
        {
            EmployeeAction = employeeAction;
            // Any action other than Arrival gets the checkout text.
            EmployeeActionText = employeeAction.Equals(EmployeeAction.Arrival)
                ? Resources.Languages.AppResources.AttendanceQuickMode
                : Resources.Languages.AppResources.CheckoutQuickMode;
            // Both flags stay false unless Device3ModeType is BothWays, even though an action was passed.
            IsArrival = Device3ModeType.BothWays == App.settingsData.Device3ModeType && employeeAction.Equals(EmployeeAction.Arrival);
            IsDeparture = Device3ModeType.BothWays == App.settingsData.Device3ModeType && employeeAction.Equals(EmployeeAction.Leave);
        }
    }

    private void InitTimer()
    {
        // Each tick subtracts one, so at 1000 ms per tick the snackbar appears after about 20 s
        // and navigation happens after about 30 s.
        remainingTimeForCancelScanningBecauseOfIdleTime = 30;
        timer = Application.Current.Dispatcher.CreateTimer();
        timer.Interval = TimeSpan.FromMilliseconds(1000);
        timer.Tick += Timer_Tick;
        timer.Start();
    }

    /// <summary>
    /// The counter goes 30, 29 … 10, which triggers the snackbar with a duration argument of 10,
    /// then 0, which triggers navigation. Later ticks go negative and match neither branch until
    /// `OnDisappearing` stops the timer.
    /// </summary>
    private async void Timer_Tick(object sender, EventArgs e)
    {
        remainingTimeForCancelScanningBecauseOfIdleTime -= 1;
        if (remainingTimeForCancelScanningBecauseOfIdleTime == 10)
        {
            // Offer to go to Settings
            CustomAlertHandler.DisplayCustomSnackBarAsync(
                AlertType.Warning,
                Resources.Languages.AppResources.GoToSettingsSnackbar, 10,
                async () => { await Navigation.NavigateTo("//MainPage/SettingsPage"); },
                Resources.Languages.AppResources.Settings);
        }
        else if (remainingTimeForCancelScanningBecauseOfIdleTime == 0)
        {
            // Return to MainPage
            await Navigation.NavigateTo("//MainPage");
        }
    }

    [RelayCommand]
    private async Task NavigateToMainPage()
    {
        await Navigation.NavigateTo("//MainPage");
    }

    [RelayCommand]
    private void SwitchToArrival()
    {
        // Unlike `FromMainPageAction`, both commands set the flags directly, whatever the
        // `Device3ModeType` setting.
        EmployeeAction = EmployeeAction.Arrival;
        EmployeeActionText = Resources.Languages.AppResources.AttendanceQuickMode;
        IsArrival = true;
        IsDeparture = false;
    }

    [RelayCommand]
    private void SwitchToDeparture()
    {
        EmployeeAction = EmployeeAction.Leave;
        EmployeeActionText = Resources.Languages.AppResources.CheckoutQuickMode;
        IsDeparture = true;
        IsArrival = false;
    }

    #endregion

    #region public Methods

    /// <summary>
    /// Decoding runs on the calling thread, and only the navigation decision is posted to the main
    /// thread.
    /// </summary>
    public void OnScanResult(string qrCode)
    {
        _employee = Utils.DeserializeQRCodeText(qrCode);

        MainThread.BeginInvokeOnMainThread(async () =>
        {
            await DecideWhereToNavigateAsync();
        });
    }

    /// <summary>
    /// For example, with the confirmation setting on and a matching id, the user goes to
    /// `CheckInOutConfirmationPage`. With the setting off and a matching id, `CheckInOutAsync` is
    /// called directly. A mismatch or a null employee yields the same failure pages whichever way
    /// the setting is.
    /// </summary>
    private async Task DecideWhereToNavigateAsync()
    {
        if (_mustShowIntermediateConfirmationPage)
        {
            if (_employee is not null)
            {
                // An employee counts as belonging to the company only when the decoded id equals
                // `App.CompanyView.ErganiID`.
                if (_employee.id == App.CompanyView.ErganiID)
                {
                    await NavigateToConfirmationPageWithSucceededQR();
                }
                else
                {
                    await NavigateToQRCodeResultPageWithEmployeeDoesNotBelongToCompany();
                }
            }
            else
            {
                await NavigateToQRCodeResultPageWithFailureScan();
            }
        }
        else
        {
            // If QRCode is Valid then we call Check In Check Out API Request
            if (_employee is not null)
            {
                if (_employee.id == App.CompanyView.ErganiID)
                {
                    // Passes the current device time and a literal 0 along with the employee and
                    // action.
                    await CheckInOutAsync(
                        _employee, EmployeeAction, DateTime.Now, 0);
                }
                else
                {
                    await NavigateToQRCodeResultPageWithEmployeeDoesNotBelongToCompany();
                }
            }
            else
            {
                await NavigateToQRCodeResultPageWithFailureScan();
            }
        }
    }

    private async Task NavigateToConfirmationPageWithSucceededQR()
    {
        // The confirmation page receives the decoded employee, the action and the device
        // timestamp, but no success flag.
        await Navigation.NavigateTo("//MainPage//CheckInOutConfirmationPage",
            new NavDataObject()
            {
                Employee = _employee,
                EmployeeAction = EmployeeAction,
                DeviceTimestampCheck = DateTime.Now
            });
    }

    private async Task NavigateToQRCodeResultPageWithFailureScan()
    {
        // An undecodable QR code is reported with `NotValidQRCode`.
        await Navigation.NavigateTo("//MainPage//QRCodeResultPage",
            new NavDataObject()
            {
                Success = false,
                EmployeeAction = EmployeeAction,
                DeviceTimestampCheck = DateTime.Now,
                checkInStatus = CheckInStatus.Failure,
                NavDataModes = NavDataModes.NotValidQRCode
            });
    }

    private async Task NavigateToQRCodeResultPageWithEmployeeDoesNotBelongToCompany()
    {
        // A decoded employee from another company is reported with `InvalidData`, which is the
        // only difference from the failed-scan result.
        await Navigation.NavigateTo("//MainPage//QRCodeResultPage",
            new NavDataObject()
            {
                Success = false,
                EmployeeAction = EmployeeAction,
                DeviceTimestampCheck = DateTime.Now,
                checkInStatus = CheckInStatus.Failure,
                NavDataModes = NavDataModes.InvalidData
            });
    }

    #endregion
}
