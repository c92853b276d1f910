/*
 * View model for a page that asks the user to confirm their login credentials before the app PIN
 * is enabled, disabled or changed. OnParameterSet stores the incoming NavPinObject and fills the
 * labels. ConfirmCanLogin then sends control to the SSO or on-premise path according to that
 * object's LoginType. Each path checks the input fields, shows a loader popup, calls its login
 * service with an action derived from the PIN page type, and acts on the returned navigation
 * action: saving the PIN and going to the PIN management page, opening PinPage, or opening the OTP
 * page. Any failure sets the error text instead. The commands read _navPinObject, so
 * OnParameterSet must have received a NavPinObject first.
 */
using CardScanner.Models.Entities;
using CardScanner.Models.Navigation;
using CardScanner.Services.CustomAlert;
using CardScanner.Services.Login;
using CardScanner.Services.PinManagement;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace CardScanner;

public partial class PinLoginCredentialsConfirmationPageModel : BaseHRPageModel
{
    /// <summary>
    /// Set only in OnParameterSet. The commands, the action mapping and SaveApplicationPin all read
    /// its LoginType, PinCodePageType, PinCode and StoredApplicationPinId.
    /// </summary>
    private NavPinObject _navPinObject;

    #region Observables 
    [ObservableProperty]
    private string loggedTypeHelpText;

    [ObservableProperty]
    private bool isSSOLogin;

    [ObservableProperty]
    private string loggedInEmailOnSSO;

    [ObservableProperty]
    private string username;

    [ObservableProperty]
    private bool areCredentialsInvalid;

    [ObservableProperty]
    private string wrongCredentialsExplanationText;

    [ObservableProperty]
    private string emailValidationMessage;

    [ObservableProperty]
    private bool showEmailErrorMessage;

    [ObservableProperty]
    private string passFieldValidationMessage;

    /// <summary>
    /// Starts as true so that no field error shows until a confirmation attempt fails validation.
    /// </summary>
    [ObservableProperty]
    private bool isValidPassword = true;

    [ObservableProperty]
    private bool isValidUserName = true;

    [ObservableProperty]
    private bool isPassHidden = true;

    [ObservableProperty]
    private Thickness logoMargin;

    /// <summary>
    /// Swapped between the open-eye and slashed-eye images by TogglePassVisibility, matching
    /// IsPassHidden.
    /// </summary>
    [ObservableProperty]
    private string eyeIconSource = "eye_reg.png";

    [ObservableProperty]
    private string buttonConfirmationText; 

    [ObservableProperty]
    private string pinLoginCredentialsConfirmationPageTitle;

    [ObservableProperty]
    private string password;

    [ObservableProperty]
    private string userNameFieldValidationMessage;
    #endregion

    #region Services
    private readonly ILoginSSOService _loginSSOService;
    private readonly ILoginOnPremiseService _loginOnPremiseService;
    private readonly IApplicationPinService _applicationPinService;
    #endregion

    /// <summary>
    /// The loader currently on screen. Each confirmation call creates it, and a main-thread
    /// callback closes it and sets it back to null, so the null checks stop a second close.
    /// </summary>
    private LoaderPopupPage loaderPopupPage;

    public PinLoginCredentialsConfirmationPageModel(
        ILoginSSOService loginSSOService,
        ILoginOnPremiseService loginOnPremiseService,
        IApplicationPinService applicationPinService)
    {
        _loginSSOService = loginSSOService;
        _loginOnPremiseService = loginOnPremiseService;
        _applicationPinService = applicationPinService;
    }

    #region Lifecycle Methods/Actions 
    /// <summary>
    /// Takes the navigation parameter and fills the page texts. If the parameter is not a
    /// NavPinObject, nothing is set and _navPinObject stays null.
    /// </summary>
    public override Task OnParameterSet()
    {
        if(base.NavigationParameter != null && base.NavigationParameter is NavPinObject navPinObject)
        {
            _navPinObject = navPinObject;

            LoggedTypeHelpText = NavPinObject.LoggedTypeHelpText;
            IsSSOLogin = NavPinObject.IsSSOLogin;
            // The SSO email comes from the app profile only for SSO logins. Otherwise it is empty,
            // and the page shows a username field instead.
            LoggedInEmailOnSSO = (NavPinObject.IsSSOLogin ? App.profile?.Email : "");

            // The confirm button's label follows the PIN action. Any other page type leaves the
            // label unset.
            switch (navPinObject.PinCodePageType)
            {
                case PinCodePageType.DisablePin:
                    ButtonConfirmationText = Resources.Languages.AppResources.DisablePIN;
                    break;
                case PinCodePageType.EnablePin:
                    ButtonConfirmationText = Resources.Languages.AppResources.PINActivation;
                    break;
                case PinCodePageType.ForgetPin:
                    ButtonConfirmationText = Resources.Languages.AppResources.ChangeAppPIN;
                    break;
                default:
                    break;
            }

            PinLoginCredentialsConfirmationPageTitle = navPinObject.PinLoginCredentialsConfirmationPageTitle;
        }

        return base.OnParameterSet();
    }
    #endregion

    #region Commands 

    [RelayCommand]
    private void ConfirmCanLogin()
    {
        // Only SSO and OnPremise start a check. LogedOut and any other value do nothing.
        switch (_navPinObject.LoginType)
        {
            case LoginType.SSO:
                AtemptToAuthenticateOnSSO();
                break;
            case LoginType.OnPremise:
                AtemptToAuthenticateOnPremise();
                break;
            case LoginType.LogedOut:
                break;
            default:
                break;
        }
    }

    [RelayCommand]
    private void TogglePassVisibility()
    {
        // The flag and the eye icon change together, so the icon always shows the current
        // visibility.
        IsPassHidden = !IsPassHidden;
        EyeIconSource = IsPassHidden ? "eye_reg.png" : "eye_slash_reg.png";
    }
    #endregion

    #region Private Methods

    #region Confirm Log on Methods

    /// <summary>
    /// SSO only asks for a password, because the email is already known from the profile. Errors
    /// from an earlier attempt are cleared first.
    /// </summary>
    private async void AtemptToAuthenticateOnSSO()
    {
        this.WrongCredentialsExplanationText = string.Empty;
        this.AreCredentialsInvalid = false;

        if (string.IsNullOrEmpty(this.Password))
        {
            this.PassFieldValidationMessage =
                "* " + Resources.Languages.AppResources.PasswordRequired;
            this.IsValidPassword = false;
            this.AreCredentialsInvalid = true;
        }
        else
        {
            this.IsValidPassword = true;
        }

        // Stops here when the password is empty, so the service is never called with blank input.
        if (this.AreCredentialsInvalid)
            return;

        await this.IsConfirmedLoginSSOAsync();
    }

    /// <summary>
    /// Also used for the second step after OTP entry, where otpData is not null. Returns true only
    /// when an OTP retry fails; every other path returns false.
    /// </summary>
    public async Task<bool> IsConfirmedLoginSSOAsync(object otpData = null)
    {
        loaderPopupPage = new LoaderPopupPage();

        // The popup is queued on the main thread, because this method may run away from the UI
        // thread, for example when called from the OTP flow.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            Application.Current.MainPage.ShowPopup(loaderPopupPage);
        });


        var confirmedLoginSSOResult = new ReturnedData();

        // Runs the service call on the thread pool and blocks this method until it ends.
        // confirmedLoginSSOResult is therefore filled before the checks below.
        Task.Run(async () =>
        {
            confirmedLoginSSOResult = await _loginSSOService.IsConfirmedLoginSSOAsync(LoggedInEmailOnSSO, Password, MapPinCodePageTypeToLoginNavigationActionType(), otpData);
        }).Wait();

        // A failed OTP attempt that asks to go back closes the loader, shows the service's message
        // and pops the current page.
        if ( 
            otpData != null &&
            !confirmedLoginSSOResult.Success &&
            confirmedLoginSSOResult.LoginNavigationActionType == LoginNavigationActionType.GoBack)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                if(loaderPopupPage != null)
                {
                    loaderPopupPage.Close();
                    loaderPopupPage = null;
                }
                WrongCredentialsExplanationText = confirmedLoginSSOResult.InfoMessage;
                await Application.Current.MainPage.Navigation.PopAsync();
            });
        }

        // Any failed OTP attempt ends here. The loader is closed and true is returned, so the
        // failure text below is not set.
        if(otpData != null && !confirmedLoginSSOResult.Success)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (loaderPopupPage != null)
                {
                    loaderPopupPage.Close();
                    loaderPopupPage = null;
                }
                
            });
            return await Task.FromResult(true);
        }
            

        // On success the returned action decides what happens next. DoNothing and the two popup
        // actions have no effect here.
        if (confirmedLoginSSOResult != null && confirmedLoginSSOResult.Success)
        {
            switch (confirmedLoginSSOResult.LoginNavigationActionType)
            {
                case LoginNavigationActionType.DoNothing:
                    break;
                case LoginNavigationActionType.ShowCustomPopup:
                    break;
                case LoginNavigationActionType.ShowCustomActionSheetPopup:
                    break;
                case LoginNavigationActionType.RebuildNavigationTree:
                    // For DisablePin, an empty code and Disabled are saved; for other page types,
                    // the entered PinCode and Enabled are saved. For example, EnablePin with
                    // PinCode "1234" saves "1234" as Enabled.
                    SaveApplicationPin(_navPinObject.PinCodePageType == PinCodePageType.DisablePin ? string.Empty : _navPinObject.PinCode, _navPinObject.PinCodePageType == PinCodePageType.DisablePin ? PinCodeStatus.Disabled : PinCodeStatus.Enabled); 
                    break;
                case LoginNavigationActionType.ShowPinPage:
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await this.Navigation.NavigateTo("PinPage", this.NavigationParameter);
                    });
                    break;
                case LoginNavigationActionType.ShowOtpPage:
                    // Passes this view model together with the access info, so the OTP page can
                    // call IsConfirmedLoginSSOAsync again with its otpData.
                    var navigationData = new Tuple<PinLoginCredentialsConfirmationPageModel, KronosAccessInfo>(this, (KronosAccessInfo)confirmedLoginSSOResult.Parameter);
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await this.Navigation.NavigateTo("OTPPage", navigationData);
                    });
                    break;
                default:
                    break;
            }
        }
        else
        {
            // Covers a null or unsuccessful result outside the OTP cases handled above.
            WrongCredentialsExplanationText =
                "* " + Resources.Languages.AppResources.UserConfirmationFailed + ".";
            this.AreCredentialsInvalid = true;
        }
            

        // Closes the loader after every non-OTP-failure outcome, including navigations that are
        // still queued.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            if (loaderPopupPage != null)
            {
                loaderPopupPage.Close();
                loaderPopupPage = null;
            }

        });


        return await Task.FromResult(false);
    }

    /// <summary>
    /// On-premise needs both a username and a login code. Both fields are checked before returning,
    /// so both errors can show at once.
    /// </summary>
    private void AtemptToAuthenticateOnPremise()
    {
        this.AreCredentialsInvalid = false;

        if (string.IsNullOrEmpty(this.Username))
        {
            this.UserNameFieldValidationMessage =
                "* " + Resources.Languages.AppResources.FillUsername;
            this.IsValidUserName = false;
            this.AreCredentialsInvalid = true;
        }
        else
        {
            this.IsValidUserName = true;
        }

        if (string.IsNullOrEmpty(this.Password))
        {
            this.PassFieldValidationMessage =
                "* " + Resources.Languages.AppResources.FillLoginCode;
            this.IsValidPassword = false;
            this.AreCredentialsInvalid = true;
        }
        else
        {
            this.IsValidPassword = true;
        }

        if (this.AreCredentialsInvalid)
            return;

        // Not awaited; the method is async void, so this returns at once and the result is handled
        // in its continuation.
        this.IsConfirmedLoginOnPremiseAsync();
    }

    private async void IsConfirmedLoginOnPremiseAsync()
    {
        loaderPopupPage = new LoaderPopupPage();
        MainThread.BeginInvokeOnMainThread(() =>
        {
            Application.Current.MainPage.ShowPopup(loaderPopupPage);
        });
        

        // The company identifiers come from App.CompanyView together with the typed credentials.
        // The continuation runs after the service task finishes and reads its Result.
        await _loginOnPremiseService.IsConfirmedLoginOnPremiseAsync(
            Username,
            Password,
            App.CompanyView.CompanyAFM,
            App.CompanyView.BranchΑΑ,
            MapPinCodePageTypeToLoginNavigationActionType())
            .ContinueWith((taskIsConfirmedLoginOnPremise) =>
        {            
            // Same success handling as the SSO path, except that there is no OTP branch and
            // PinPage receives _navPinObject.
            if (taskIsConfirmedLoginOnPremise != null && taskIsConfirmedLoginOnPremise.Result != null &&
                taskIsConfirmedLoginOnPremise.Result.Success)
            {
                switch (taskIsConfirmedLoginOnPremise.Result.LoginNavigationActionType)
                {
                    case LoginNavigationActionType.DoNothing:
                        break;
                    case LoginNavigationActionType.ShowCustomPopup:
                        break;
                    case LoginNavigationActionType.ShowCustomActionSheetPopup:
                        break;
                    case LoginNavigationActionType.RebuildNavigationTree:
                        SaveApplicationPin(_navPinObject.PinCodePageType == PinCodePageType.DisablePin ? string.Empty : _navPinObject.PinCode, _navPinObject.PinCodePageType == PinCodePageType.DisablePin ? PinCodeStatus.Disabled : PinCodeStatus.Enabled);
                        break;
                    case LoginNavigationActionType.ShowPinPage:
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            await this.Navigation.NavigateTo("PinPage", _navPinObject);
                        });
                        break;
                    default:
                        break;
                }
            }
            else
            {
                WrongCredentialsExplanationText =
                    "* " + Resources.Languages.AppResources.UserConfirmationFailed + ".";
                this.AreCredentialsInvalid = true;

            }

            // Closes the loader on the main thread whatever the outcome, since the continuation
            // may run on another thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (loaderPopupPage != null)
                {
                    loaderPopupPage.Close();
                    loaderPopupPage = null;
                }

            });
        });
    }
    #endregion

    /// <summary>
    /// Tells the login service which follow-up the PIN action needs. Disabling rebuilds navigation
    /// directly, while enabling or forgetting requires PinPage so a new code can be entered.
    /// </summary>
    private LoginNavigationActionType MapPinCodePageTypeToLoginNavigationActionType()
    {
        switch (_navPinObject.PinCodePageType)
        {
            case PinCodePageType.DisablePin:
                return LoginNavigationActionType.RebuildNavigationTree;
            case PinCodePageType.EnablePin:
                return LoginNavigationActionType.ShowPinPage;
            case PinCodePageType.ForgetPin:
                return LoginNavigationActionType.ShowPinPage;
            default:
                return LoginNavigationActionType.DoNothing;
        }
    }

    /// <summary>
    /// Stores the PIN through the service, keyed by StoredApplicationPinId when one exists. It then
    /// updates the in-memory copy in App.StoredApplicationPin.
    /// </summary>
    private async void SaveApplicationPin(string newPinCodeToInsertOrUpdate, PinCodeStatus pinCodeStatus)
    {
        if (
            await _applicationPinService.InsertOrUpdatePinCode(
                newPinCodeToInsertOrUpdate,
                pinCodeStatus,
                _navPinObject?.StoredApplicationPinId))
        {
            // The cached pin and its status are updated only after the service reports success, so
            // memory matches what was saved.
            App.StoredApplicationPin.DecryptedPinCode = newPinCodeToInsertOrUpdate;
            App.StoredApplicationPin.PinCodeStatus = pinCodeStatus;

            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await this.Navigation.NavigateTo(@"//MainPage/ApplicationPinManagementPage");
            });
        }
        else
        {
            // On failure, the user stays on this page and an error snackbar reports that the PIN
            // was not saved.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                CustomAlertHandler.DisplayCustomSnackBarAsync(AlertType.Error, Resources.Languages.AppResources.PINNotSaved + ".");
            });
        }
    }
    #endregion
}
