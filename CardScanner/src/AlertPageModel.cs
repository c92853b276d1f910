/*
 * Shows an alert built from a navigation payload and lets the user either drop or continue a
 * check-in or check-out. OnParameterSet keeps the NavDataObject and its EmployeeAction, then takes
 * the description from PostResult: RestObjectResult.title for on-premise login, Data.message
 * otherwise. Cancel returns to the main page, or, in quick mode, to a scanner page with the held
 * action. Confirm sends the check-in or check-out again through CheckInOutAsync, so it needs
 * OnParameterSet to have stored a NavDataObject first.
 */
using CardScanner.Models.Navigation;
using CardScanner.Services.InOutService;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace CardScanner;

public partial class AlertPageModel : BaseHRPageModel
{
    #region -- Services --
    private readonly ICheckInOutService _checkInOutService;
    #endregion

    #region -- Hold Values --
    public EmployeeAction _employeeAction;
    private NavDataObject _navDataObject;
    #endregion

    #region -- Observable Properties --
    [ObservableProperty] private string alertTitle;
    [ObservableProperty] private string alertDescription;
    #endregion

    #region -- Constructors --
    public AlertPageModel(ICheckInOutService checkInOutService)
    {
        _checkInOutService = checkInOutService;
    }
    #endregion

    #region -- Overrides --
    public override Task OnParameterSet()
    {
        // Any other parameter type is ignored, and the fields and description keep their earlier
        // values.
        if (NavigationParameter is not null)
        {
            if (NavigationParameter is NavDataObject navDataObject)
            {
                _navDataObject = navDataObject;
                _employeeAction = navDataObject.EmployeeAction;

                if (App.loginType == LoginType.OnPremise)
                {
                    // The null-conditional chain leaves the description null when either result
                    // object is missing.
                    AlertDescription = navDataObject.PostResult?.RestObjectResult?.title;
                }
                else
                {
                    AlertDescription = navDataObject.PostResult?.Data?.message;
                }
            }
        }

        return base.OnParameterSet();
    }
    #endregion

    #region -- Commands --
    [RelayCommand]
    public async Task CancelCheckInOut()
    {
        if (!App.settingsData.IsQuickModeEnabled)
        {
            // Outside quick mode the held action is not passed on, and App.isFirstTime is set
            // before returning to the main page.
            App.isFirstTime = true;
            MainThread.BeginInvokeOnMainThread(async () => await Navigation.NavigateTo("//MainPage"));
            return;
        }

        // Quick mode returns to scanning, keeping the same action; CameraViewType.Native selects the
        // native scanner page, except on a Datalogic device.
        if (App.settingsData.CameraViewType == (int)CameraViewType.Native && !Utilities.Utils.IsDatalogicDevice())
        {
            MainThread.BeginInvokeOnMainThread(async () => await Navigation.NavigateTo("//MainPage/ScanNewQRCodeWithNativePage", _employeeAction));
            return;
        }

        MainThread.BeginInvokeOnMainThread(async () => await Navigation.NavigateTo("//MainPage/ScanNewQRCodePage", _employeeAction));

        await Task.CompletedTask;
    }

    [RelayCommand]
    private async Task NavigateToBarcodeResultPage()
    {
        // Uses the employee data produced after the warning was confirmed, with the stored action
        // and device timestamp check.
        await CheckInOutAsync(_navDataObject.GetEmployeeDataAfterConfirmedWarning(), _navDataObject.EmployeeAction,
            _navDataObject.DeviceTimestampCheck);
    }
    #endregion
}
