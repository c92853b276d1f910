/*
 * Runs the SSO sign-in page. It checks that the email and password are filled, asks
 * ILoginSSOService to authenticate, and turns the returned LoginNavigationActionType into one UI
 * step: a popup, an action-sheet popup, the OTP page, a new AppShell, or an error text. Setting
 * SelectedSubscription or SelectedBranch starts a further service call, and the reply is handled
 * the same way. AreCredentialsInvalid and WrongCredentialsExplanationText hold the shared error
 * state; each path clears or sets them. Action sheets and the OTP page receive this model paired
 * with the service's parameter in a tuple.
 */
using System.Diagnostics.CodeAnalysis;
using CardScanner.Models.Entities;
using CardScanner.Models.LocalStorage;
using CardScanner.Services.CustomAlert;
using CardScanner.Services.Login;
using CardScanner.Services.Navigation;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using HRMobileAPIs.DTO.SmartErgani;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;
using Mopups.Pages;
using Mopups.Services;

namespace CardScanner;

public partial class LoginSSOPageModel : BaseHRPageModel
{
    private SubscriptionData _selectedSubscription;

    private readonly ILoginSSOService _loginSSOService;
    private readonly INavigationRouteService _navigationRouteService;

    /// <summary>
    /// Leaves both services unset; only the other constructor supplies them.
    /// </summary>
    public LoginSSOPageModel()
    {
    }

    public LoginSSOPageModel(ILoginSSOService loginSSOService, INavigationRouteService navigationRouteService)
    {
        _loginSSOService = loginSSOService;
        _navigationRouteService = navigationRouteService;
    }

    public override Task Initialize()
    {
        LogoMargin = new Thickness(-60, 0, 0, 0);
        return base.Initialize();
    }

    /// <summary>
    /// The setter stores the value before OnSubscriptionSelection reads _selectedSubscription. That
    /// method is async void, so the setter returns at its first await, and PropertyChanged is
    /// raised before the service has answered.
    /// </summary>
    public SubscriptionData SelectedSubscription
    {
        get => _selectedSubscription;
        set
        {
            _selectedSubscription = value;
            OnSubscriptionSelection();
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Maps the service's answer for a chosen subscription to a UI step. An action type the switch
    /// does not list, such as ShowOtpPage, leaves the page unchanged.
    /// </summary>
    private async void OnSubscriptionSelection()
    {
        ReturnedData receivedData = await _loginSSOService.OnSubscriptionSelection(_selectedSubscription);
        switch (receivedData.LoginNavigationActionType)
        {
            case LoginNavigationActionType.ShowCustomPopup:
                {
                    CustomPopupPageModel pageModel = new CustomPopupPageModel(receivedData.Parameter);

                    PopupPage popupPage = new CustomPopupPage(pageModel);

                    await MopupService.Instance.PushAsync(popupPage, true); break;
                }

            case LoginNavigationActionType.ShowCustomActionSheetPopup:
                {
                    // Action sheets get this model along with the parameter, whereas the plain
                    // popup above gets only the parameter.
                    Tuple<LoginSSOPageModel, object> tupleContainer = new Tuple<LoginSSOPageModel, object>(this, receivedData.Parameter);
                    CustomActionSheetPopupPageModel pageModel = new CustomActionSheetPopupPageModel(tupleContainer);

                    PopupPage popupPage = new CustomActionSheetPopupPage(pageModel);

                    await MopupService.Instance.PushAsync(popupPage, true);
                    break;
                }

            case LoginNavigationActionType.RebuildNavigationTree:
                {
                    // The shell swap is posted to the main thread, so the root page is replaced
                    // there whichever thread the await resumed on.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        Application.Current.MainPage = new AppShell();
                    });
                    break;
                }

            case LoginNavigationActionType.DoNothing:
                {
                    AreCredentialsInvalid = true;
                    WrongCredentialsExplanationText = receivedData.InfoMessage;
                    break;
                }

            // Shows the same error text as DoNothing, and also pops the top page off MainPage's
            // navigation stack.
            case LoginNavigationActionType.GoBack:
                {
                    AreCredentialsInvalid = true;
                    WrongCredentialsExplanationText = receivedData.InfoMessage;

                    await Application.Current.MainPage.Navigation.PopAsync();
                    break;
                }
        }
    }

    private Branch _selectedBranch;

    /// <summary>
    /// Unlike SelectedSubscription, this setter raises PropertyChanged before it starts the service
    /// call.
    /// </summary>
    public Branch SelectedBranch
    {
        get => _selectedBranch;
        set
        {
            _selectedBranch = value;
            OnPropertyChanged();

            OnBranchSelection();
        }
    }

    /// <summary>
    /// The continuation reads Result. Only a successful reply with RebuildNavigationTree does
    /// anything; every other outcome, including a null reply, leaves the page as it is.
    /// </summary>
    private async void OnBranchSelection()
    {
        await _loginSSOService.OnBranchSelection(_selectedBranch).ContinueWith((taskOnBranchSelection) =>
            {
                if (taskOnBranchSelection != null)
                {
                    ReturnedData receivedData = taskOnBranchSelection.Result;
                    if (receivedData != null && receivedData.Success)
                    {
                        switch (receivedData.LoginNavigationActionType)
                        {
                            case LoginNavigationActionType.RebuildNavigationTree:
                                {
                                    MainThread.BeginInvokeOnMainThread(() =>
                                    {
                                        Application.Current.MainPage = new AppShell();
                                    });
                                    break;
                                }
                        }
                    }
                }
        });
    }

    [ObservableProperty]
    bool isValidEmail = true;

    /// <summary>
    /// AreCredentialsInvalid and WrongCredentialsExplanationText work as a pair behind the general
    /// error message that each authentication path sets.
    /// </summary>
    [ObservableProperty]
    [NotNull]
    bool areCredentialsInvalid = false;

    [ObservableProperty]
    [NotNull]
    string wrongCredentialsExplanationText;

    [ObservableProperty]
    [NotNull]
    string emailValidationMessage;

    /// <summary>
    /// Follows isPassHidden: eye_reg.png while the password is hidden, eye_slash_reg.png while it
    /// is shown; TogglePassVisibility keeps the two in step.
    /// </summary>
    [ObservableProperty]
    [NotNull]
    string eyeIconSource = "eye_reg.png";

    [ObservableProperty]
    bool isValidPassword = true;

    [ObservableProperty]
    [NotNull]
    string passFieldValidationMessage;

    [ObservableProperty]
    bool isPassHidden = true;

    /// <summary>
    /// The public field skips both the change notification and the IsValidEmail reset that the
    /// Email setter performs.
    /// </summary>
    public string _email;

    /// <summary>
    /// An unchanged value is ignored. Any edit clears the field's own error flag at once, but
    /// AreCredentialsInvalid stays set until the next attempt.
    /// </summary>
    public string Email
    {
        get => _email;
        set
        {
            if (value == _email) return;

            _email = value;
            this.IsValidEmail = true;
            OnPropertyChanged();
        }
    }

    public string _password;

    public string Password
    {
        get => _password;
        set
        {
            if (value == _password) return;

            _password = value;
            this.IsValidPassword = true;
            OnPropertyChanged();
        }
    }

    [ObservableProperty]
    [NotNull]
    Thickness logoMargin;

    [RelayCommand]
    private void TogglePassVisibility()
    {
        IsPassHidden = !IsPassHidden;

        if (IsPassHidden) EyeIconSource = "eye_reg.png";
        else EyeIconSource = "eye_slash_reg.png";
    }

    /// <summary>
    /// The first step (otpData null) validates the fields; an OTP step skips validation. The method
    /// returns true only when an OTP attempt fails, and false in every other case, including failed
    /// validation.
    /// </summary>
    [RelayCommand]
    public async Task<bool> AtemptToAuthenticateOnSSO(object? otpData = null)
    {
        if (otpData == null)
        {
            WrongCredentialsExplanationText = String.Empty;
            AreCredentialsInvalid = false;

            // Both fields are checked before returning, so both messages can show together. For
            // example, an empty email with a filled password sets IsValidEmail false, keeps
            // IsValidPassword true and returns false.
            if (string.IsNullOrEmpty(_email))
            {
                EmailValidationMessage = CardScanner.Resources.Languages.AppResources.EmailRequired;
                IsValidEmail = false;
                AreCredentialsInvalid = true;
            }
            else
            {
                IsValidEmail = true;
            }

            if (string.IsNullOrEmpty(_password))
            {
                PassFieldValidationMessage = CardScanner.Resources.Languages.AppResources.PasswordRequired2;
                IsValidPassword = false;
                AreCredentialsInvalid = true;
            }
            else
            {
                IsValidPassword = true;
            }

            if (AreCredentialsInvalid) return await Task.FromResult(false);
        }

        // The placeholder is replaced by the service's reply, which may be null; a null reply
        // skips all handling and returns false.
        ReturnedData? authenticateSSOResult = new ReturnedData();

        // The service call runs on the thread pool and is awaited, so the UI thread stays free;
        // authenticateSSOResult is assigned inside the lambda.
        await Task.Run(async () =>
        {
            authenticateSSOResult = await _loginSSOService.AuthenticateSSOAsync(_email, _password, otpData);
        });

        if(authenticateSSOResult != null)
        {
            // On a failed OTP step, only GoBack pops a page and sets the error text, and the pop
            // happens first. Any other failed type returns true without changing the page.
            if (otpData != null && !authenticateSSOResult.Success)
            {
                if (authenticateSSOResult.LoginNavigationActionType == LoginNavigationActionType.GoBack)
                {
                    await Application.Current.MainPage.Navigation.PopAsync();
                    AreCredentialsInvalid = true;
                    WrongCredentialsExplanationText = authenticateSSOResult.InfoMessage;
                }
                return await Task.FromResult(true);
            }

            Tuple<LoginSSOPageModel, object> tupleContainer =
                new Tuple<LoginSSOPageModel, object>(this, authenticateSSOResult.Parameter);

            // The error state follows Success first; DoNothing and GoBack below force it to true
            // even when Success is true.
            AreCredentialsInvalid = !authenticateSSOResult.Success;
            WrongCredentialsExplanationText = authenticateSSOResult.InfoMessage;

            switch (authenticateSSOResult.LoginNavigationActionType)
            {
                case LoginNavigationActionType.ShowCustomPopup:
                    {
                        CustomPopupPageModel pageModel = new CustomPopupPageModel(authenticateSSOResult.Parameter);

                        PopupPage popupPage = new CustomPopupPage(pageModel);

                        await MopupService.Instance.PushAsync(popupPage, true); break;
                    }

                case LoginNavigationActionType.ShowCustomActionSheetPopup:
                    {
                        CustomActionSheetPopupPageModel pageModel = new CustomActionSheetPopupPageModel(tupleContainer);

                        PopupPage popupPage = new CustomActionSheetPopupPage(pageModel);

                        await MopupService.Instance.PushAsync(popupPage, true);
                        break;
                    }

                case LoginNavigationActionType.ShowOtpPage:
                    {
                        // The OTP page model comes from App.ServiceProvider and receives the tuple
                        // before its page is pushed onto MainPage's navigation stack.
                        OTPPageModel otpPageModel = App.ServiceProvider.GetService<OTPPageModel>();

                        otpPageModel.NavigationOtpParam = tupleContainer;

                        OTPPage oTPPage = new OTPPage
                        {
                            BindingContext = otpPageModel
                        };

                        await Application.Current.MainPage.Navigation.PushAsync(oTPPage);
                        break;
                    }

                case LoginNavigationActionType.RebuildNavigationTree:
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            Application.Current.MainPage = new AppShell();
                        });
                        break;
                    }

                case LoginNavigationActionType.DoNothing:
                    {
                        AreCredentialsInvalid = true;
                        WrongCredentialsExplanationText = authenticateSSOResult.InfoMessage;
                        break;
                    }

                // Unlike the subscription path, GoBack here sets the error without popping a page.
                case LoginNavigationActionType.GoBack:
                    {
                        AreCredentialsInvalid = true;
                        WrongCredentialsExplanationText = authenticateSSOResult.InfoMessage;
                        break;
                    }
            }
        }
        return await Task.FromResult(false);
    }

    /// <summary>
    /// Clears the error state and shows an error snackbar with the LoginCancelled text; the
    /// snackbar call is not awaited.
    /// </summary>
    public void OnAuthenticationCanceled()
    {
        WrongCredentialsExplanationText = "";
        AreCredentialsInvalid = false;
        CardScanner.Services.CustomAlert.CustomAlertHandler.DisplayCustomSnackBarAsync(AlertType.Error, CardScanner.Resources.Languages.AppResources.LoginCancelled);
    }
}
