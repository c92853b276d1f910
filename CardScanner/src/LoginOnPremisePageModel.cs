/*
 * Runs the sign-in to an on-premise server. The command first checks five fields (Afm, username,
 * password, server address, branch code) and stops if any fails. Otherwise
 * AuthenticateOnPremiseAsync logs in, stores the token and, when the server asks for one, runs a
 * device check. GetCompanyTask then fetches and saves the company, server and profile data and the
 * logo, and swaps the main page for AppShell. The loader popup is shared state: one attempt
 * creates it, and each finishing path closes it and nulls it, so later paths skip it.
 */
using System.Net;
using CardScanner.Extensions;
using CardScanner.Helpers;
using CardScanner.Models.LocalStorage;
using CardScanner.Resources.Languages;
using CardScanner.Services.Functional;
using CardScanner.Services.Login;
using CardScanner.Services.Storage;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using HRMobileAPIs.DTO;
using HRMobileAPIs.DTO.HRAPI;
using System.Threading.Tasks;
using static CardScanner.Services.CustomAlert.CustomAlertHandler;
namespace CardScanner;

public partial class LoginOnPremisePageModel : BaseHRPageModel
{
    private readonly ILoginOnPremiseService _loginOnPremiseService;
    private readonly ILogoService _logoService;

    /// <summary>
    /// Created anew by each AuthenticateOnPremiseAsync call and shown on the main thread. Closing
    /// paths null it after Close so that a second path does not close it again.
    /// </summary>
    private LoaderPopupPage loaderPopupPage;

    #region PROPERTIES

    /// <summary>
    /// Starts as the bare scheme prefix. The command treats that prefix alone as an empty address,
    /// and the Endpoint setter falls back to it when input lacks the prefix.
    /// </summary>
    private string _endpoint = "https://";
    public string _username;
    public string _password;
    private string _afm;
    private string _branchCode;

    #endregion


    #region VALIDATION

    /// <summary>
    /// Reset to false at the start of each attempt. Set true by any failed field check, failed
    /// login or failed company fetch.
    /// </summary>
    [ObservableProperty]
    bool areCredentialsInvalid;
    [ObservableProperty]
    string wrongCredentialsExplanationText;
    [ObservableProperty]
    string serverFieldValidationMessage;
    [ObservableProperty]
    string userNameFieldValidationMessage;
    [ObservableProperty]
    string passFieldValidationMessage;
    [ObservableProperty]
    string afmFieldValidationMessage;
    [ObservableProperty]
    string branchCodeValidationMessage;

    /// <summary>
    /// Kept in step with IsPassHidden by TogglePassVisibility.
    /// </summary>
    [ObservableProperty]
    string eyeIconSource = "eye_reg.png";
    /// <summary>
    /// The validity flags start true so no field shows an error before the first attempt. Each
    /// property setter sets its flag back to true as soon as the user edits that field.
    /// </summary>
    [ObservableProperty]
    bool isValidSeverUrl = true;
    [ObservableProperty]
    bool isValidUserName = true;
    [ObservableProperty]
    bool isValidPassword = true;
    [ObservableProperty]
    bool isValidAfm = true;
    [ObservableProperty]
    bool isValidBranchCode = true;
    [ObservableProperty]
    bool isPassHidden = true;

    [ObservableProperty]
    Thickness logoMargin;

    #endregion


    public LoginOnPremisePageModel(ILoginOnPremiseService loginOnPremiseService, ILogoService logoService)
    {
        _loginOnPremiseService = loginOnPremiseService;
        _logoService = logoService;

    }


    public override Task Initialize()
    {
        // Shifts the logo 60 units left through a negative left margin.
        LogoMargin = new Thickness(-60, 0, 0, 0);


        return base.Initialize();
    }

    public override Task OnParameterSet()
    {
        // Only the "isRenewToken" parameter prefills the server address, Afm and branch code from
        // app state. Username and password stay for the user to type.
        if (NavigationParameter as string == "isRenewToken")
        {
            Endpoint = App.serverData.EndPoint;
            Afm = App.CompanyView?.CompanyAFM;
            BranchCode = App.CompanyView?.BranchΑΑ;
        }

        return base.OnParameterSet();
    }

    #region LOGIN COMMANDS

    [RelayCommand]
    private void TogglePassVisibility()
    {
        IsPassHidden = !IsPassHidden;
        // The icon always matches the new state, so two toggles leave both back where they
        // started.
        EyeIconSource = IsPassHidden ? "eye_reg.png" : "eye_slash_reg.png";
    }

    [RelayCommand]
    private async Task AtemptToAuthenticateOnPremise()
    {
        // All five checks run, rather than stopping at the first failure, so every bad field gets
        // its message in one attempt. Each passing check clears its own flag.
        AreCredentialsInvalid = false;

        if (!Validators.ValidateAfm(_afm))
        {
            AfmFieldValidationMessage = AppResources.InvalidVAT;
            IsValidAfm = false;
            AreCredentialsInvalid = true;
        }
        else
        {
            IsValidAfm = true;
        }

        if (String.IsNullOrEmpty(_username))
        {
            UserNameFieldValidationMessage = AppResources.EmptyUsername;
            IsValidUserName = false;
            AreCredentialsInvalid = true;
        }
        else
        {
            IsValidUserName = true;
        }

        if (String.IsNullOrEmpty(_password))
        {
            PassFieldValidationMessage = AppResources.EmptyPass;
            IsValidPassword = false;
            AreCredentialsInvalid = true;
        }
        else
        {
            IsValidPassword = true;
        }

        if (String.IsNullOrEmpty(_endpoint) || _endpoint == "https://")
        {
            ServerFieldValidationMessage = AppResources.EmptyServerAddress;
            IsValidSeverUrl = false;
            AreCredentialsInvalid = true;
        }
        else
        {
            IsValidSeverUrl = true;
        }

        if (String.IsNullOrEmpty(_branchCode))
        {
            BranchCodeValidationMessage = AppResources.EmptyAnnexCode;
            IsValidBranchCode = false;
            AreCredentialsInvalid = true;
        }
        else
        {
            IsValidBranchCode = true;
        }

        // Any failed check returns before the network is touched.
        if (AreCredentialsInvalid)
        {
            return;
        }


        await AuthenticateOnPremiseAsync();

    }

    /// <summary>
    /// Queues the snackbar on the main thread without awaiting it. The returned task finishes 500
    /// ms after the snackbar is queued.
    /// </summary>
    public static async Task ShowDeviceNotIdentifiedAsync()
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            DisplayCustomSnackBarAsync(AlertType.Error, AppResources.DeviceNotIdentified);
        });

        await Task.Delay(500);
    }
    #endregion

    #region GET COMPANY DATA TASK PRIVATE
    /// <summary>
    /// Returns the response only when the call succeeded and all five company fields are present.
    /// Every other path returns null. The caller's finally block uses that null to decide whether
    /// to close the loader.
    /// </summary>
    private async Task<PostResultWithData<GetCompanyDataResponse>> GetCompanyTask()
    {
        bool isCallOk = false;
        bool isCallAndDataOk = false;
        PostResultWithData<GetCompanyDataResponse> getCompanyDataResult = null;
        try
        {
            // OnlyOnRanToCompletion means a faulted or cancelled fetch skips this continuation
            // entirely; the awaited result is then a cancelled task, which surfaces as an
            // exception in the catch below. Unwrap awaits the async lambda's own Task, so a
            // failure in the saves after its first await lands there too.
            await _loginOnPremiseService.GetCompanyDataAsync(_endpoint).ContinueWith(async (taskGetCompanyData) =>
            {
                // A call counts as good only with a non-null result and data, HTTP 200 and
                // Succeeded. Each condition short-circuits the next, so a null result never
                // reaches the data checks.
                isCallOk = taskGetCompanyData != null && taskGetCompanyData.Result != null && taskGetCompanyData.Result.Data != null &&
                taskGetCompanyData.Result.HttpStatus == (int)HttpStatusCode.OK && taskGetCompanyData.Result.Succeeded;

                // Branch name, branch number, company Afm, company name and erganiID must all pass
                // IsNotNullValue; one missing field sends the flow to the else branch.
                isCallAndDataOk = isCallOk && taskGetCompanyData.Result.Data.branchName.IsNotNullValue() && taskGetCompanyData.Result.Data.branchΑΑ.IsNotNullValue() &&
                taskGetCompanyData.Result.Data.companyAFM.IsNotNullValue() && taskGetCompanyData.Result.Data.companyName.IsNotNullValue() && taskGetCompanyData.Result.Data.erganiID.IsNotNullValue();

                if (isCallAndDataOk)
                {
                    getCompanyDataResult = taskGetCompanyData.Result;
                    // The company is saved before the server data is built. The token saved below
                    // was set by AuthenticateOnPremiseAsync just before this method ran.
                    App.CompanyView = new CompanyView(getCompanyDataResult.Data);
                    await SaveCompany(App.CompanyView);

                    App.serverData = new ServerData()
                    {
                        EndPoint = _endpoint,
                    };

                    await App.startUpApplicationService.AddTokenData(App.tokenData);
                    await App.startUpApplicationService.AddServerData(App.serverData);

                    WrongCredentialsExplanationText = "";
                    AreCredentialsInvalid = false;

                    // The login type goes both to Preferences and to the in-memory App.loginType.
                    Preferences.Set("LoginType", (int)LoginType.OnPremise);
                    App.loginType = LoginType.OnPremise;
                    
                    // The hash is rebuilt after NeedsDeviceCheck was set during login, so the
                    // stored profile carries a hash that matches its current values.
                    App.profile.HashCode = await App.profile.BuildHashCodeAsync();

                    await App.profileStorage.UpdateNewAppProfile(App.profile);
                    try
                    {
                        PostResultWithData<ApiLogo> ResultLogoData = null;
                        // The logo fetch blocks this continuation until it finishes. Any exception
                        // from it is logged and swallowed, so a missing logo does not stop the
                        // switch to AppShell.
                        Task.Run(async () => { ResultLogoData = await _loginOnPremiseService.GetApiLogo(_endpoint); }).Wait();
                        if (ResultLogoData != null && ResultLogoData.Data != null && ResultLogoData.Data != null)
                        {
                            _logoService.SaveLogoToDevice(ResultLogoData.Data.Logo);
                        }
                    }
                    catch (Exception ex)
                    {
                        Serilog.Log.Error(ex, $"CardScanner - AuthenticateOnPremiseAsync Message: { ex.Message } -Inner Exception: { ex.InnerException} - Stack Trace: { ex.StackTrace}");
                    }

                    // The loader closes first, then there is a 500 ms pause, then the main page is
                    // replaced; all of this is queued on the main thread.
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        if (loaderPopupPage != null)
                        {
                            loaderPopupPage.Close();
                            loaderPopupPage = null;
                        }
                        await Task.Delay(500);
                        App.Current.MainPage = new AppShell();
                    });
                }
                else
                {
                    // Incomplete or failed data keeps the user on this page, with the message set
                    // and an alert shown.
                    WrongCredentialsExplanationText = AppResources.FailedRetrieveDataFromServer;
                    AreCredentialsInvalid = true;

                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        if (loaderPopupPage != null)
                        {
                            loaderPopupPage.Close();
                            loaderPopupPage = null;
                        }
                        await Application.Current.MainPage.DisplayAlert(AppResources.Caution, AppResources.FailedRetrieveDataFromServerAlert, "ΟΚ");
                    });
                }
            }, TaskContinuationOptions.OnlyOnRanToCompletion).Unwrap().ConfigureAwait(true);
        }
        catch (Exception)
        {
            // Gives the same message and alert as the incomplete-data branch, so a thrown
            // exception and missing fields look alike to the user.
            WrongCredentialsExplanationText = AppResources.FailedRetrieveDataFromServer;
            AreCredentialsInvalid = true;

            MainThread.BeginInvokeOnMainThread(async () =>
            {
                if (loaderPopupPage != null)
                {
                    loaderPopupPage.Close();
                    loaderPopupPage = null;
                }
                await Application.Current.MainPage.DisplayAlert(AppResources.Caution, AppResources.FailedRetrieveDataFromServerAlert, "ΟΚ");
            });
        }

        return getCompanyDataResult;
    }
    #endregion

    #region LOGIN PRIVATE
    /// <summary>
    /// Builds the login request from the properties and awaits the login continuation. A
    /// token-bearing response leads on to the device check and GetCompanyTask; anything else sets
    /// an explanation text. Failures at each level close the loader and show an alert.
    /// </summary>
    private async Task AuthenticateOnPremiseAsync()
    {
        WrongCredentialsExplanationText = "";
        AreCredentialsInvalid = false;
        loaderPopupPage = new LoaderPopupPage();

        PostResultWithData<LoginResponse> loginResult = null;
        PostResultWithData<GetCompanyDataResponse> getCompanyDataResult = null;
        try
        {
            // Showing the popup is only queued, so the login request starts without waiting for
            // the popup to appear.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                Application.Current.MainPage.ShowPopup(loaderPopupPage);
            });

            // The property values are trimmed by their setters, except the password, which is kept
            // as typed.
            LoginRequest loginRequest = new LoginRequest()
            {
                afm = Afm,
                username = UserName,
                password = Password,
                code = BranchCode
            };
            // The continuation is an async lambda; Unwrap makes the awaited task complete when the
            // lambda finishes, so its failures reach the outer try.
            await _loginOnPremiseService.LoginAsync(loginRequest, _endpoint).ContinueWith(async (taskLogin) =>
            {
                // A 200 response with Succeeded but an empty token does not return inside this
                // block. It falls through to the failure text below.
                if (taskLogin != null && taskLogin.Result != null && taskLogin.Result.HttpStatus == (int)HttpStatusCode.OK && taskLogin.Result.Succeeded && taskLogin.Result.Data != null)
                {
                    if (!string.IsNullOrEmpty(taskLogin.Result?.Data?.token))
                    {

                        loginResult = taskLogin.Result;
                        // The token is held in App state here and persisted later by
                        // GetCompanyTask.
                        App.tokenData = new TokenData()
                        {
                            Token = loginResult.Data.token,
                            JwtRefreshToken = loginResult.Data.refresh
                        };
                        try
                        {
                            // A server that asks for a device check must know this device, or the login stops here.
                            App.profile.NeedsDeviceCheck = (await _loginOnPremiseService.IsNeedsDeviceCheck(_endpoint)).Data?.NeedsDeviceCheck == true;
                            // IsDeviceAuthorized is called only when the check is needed, and is
                            // given this device's name. A null Data counts as not authorized.
                            if (App.profile.NeedsDeviceCheck && (await _loginOnPremiseService.IsDeviceAuthorized(_endpoint, DeviceInfo.Current.Name)).Data?.IsAuthorized != true)
                            {
                                MainThread.BeginInvokeOnMainThread(() => loaderPopupPage?.Close());
                                await ShowDeviceNotIdentifiedAsync();
                                return;
                            }
                            // GetCompanyTask catches its own failures, so this catch mainly
                            // receives exceptions from the device-check calls.
                            getCompanyDataResult = await GetCompanyTask();
                        }
                        catch (Exception ex)
                        {
                            MainThread.BeginInvokeOnMainThread(async () =>
                            {
                                if (loaderPopupPage != null)
                                {
                                    loaderPopupPage.Close();
                                    loaderPopupPage = null;
                                    // On iOS there is a 200 ms pause between closing the popup and
                                    // showing the alert.
                                    if (Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.iOS)
                                    {
                                        await Task.Delay(200);
                                    }
                                    await Application.Current.MainPage.DisplayAlert(AppResources.Caution, AppResources.InabilityRetrieveDataFromServer, "ΟΚ");
                                }
                            });

                            Serilog.Log.Error(ex, $"CardScanner - AuthenticateOnPremiseAsync:getCompanyDataResult Message: { ex.Message } -Inner Exception: { ex.InnerException} - Stack Trace: { ex.StackTrace}");
                        }
                        // Returning here skips the failure text below, whatever happened inside
                        // the try.
                        return;
                    }

                } if (taskLogin.Result.HttpStatus == -1)
                {
                    // A status of -1 selects the server-not-responding text. Any other failure,
                    // including an empty token, selects the failed-to-connect text.
                    WrongCredentialsExplanationText = Resources.Languages.AppResources.ServerNotResponding;
                }
                else
                {
                    WrongCredentialsExplanationText = Resources.Languages.AppResources.FailedConnectServer;
                }

                AreCredentialsInvalid = true;


                MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (loaderPopupPage != null)
                    {
                        loaderPopupPage.Close();
                        loaderPopupPage = null;
                    }

                });
            }, TaskContinuationOptions.OnlyOnRanToCompletion).Unwrap().ConfigureAwait(true);
        }
        catch (Exception ex)
        {
            // A faulted or cancelled LoginAsync skips the continuation, and the unwrapped task
            // then throws into this catch.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                if (loaderPopupPage != null)
                {
                    loaderPopupPage.Close();
                    loaderPopupPage = null;
                    if (Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.iOS)
                    {
                        await Task.Delay(200);
                    }
                    await Application.Current.MainPage.DisplayAlert(AppResources.Caution, AppResources.FailedRetrieveDataFromServerAlert, "ΟΚ");
                }
            });

            Serilog.Log.Error(ex, $"CardScanner - AuthenticateOnPremiseAsync Message: { ex.Message } -Inner Exception: { ex.InnerException} - Stack Trace: { ex.StackTrace}");


        }
        finally
        {
            // On success, GetCompanyTask's queued main-thread action may already have closed and
            // nulled the loader. In that case this check finds null and does nothing.
            if (getCompanyDataResult != null && loaderPopupPage != null)
            {
                loaderPopupPage.Close();
                loaderPopupPage = null;
            }
        }
    }
    /// <summary>
    /// Deletes only the first stored company and then adds the given one, so a store holding a
    /// single company ends up holding the new one. Any exception is swallowed and the login carries
    /// on.
    /// </summary>
    private static async Task SaveCompany(Models.LocalStorage.CompanyView company)
    {
        try
        {
            var companies = await App.dbStoreCompanyView.GetItemsAsync();
            if (companies is not null)
            {
                var firstCompany = companies.FirstOrDefault();
                if (firstCompany is not null)
                    await App.dbStoreCompanyView.DeleteItemAsync(firstCompany.CompanyID);
            }
            await App.dbStoreCompanyView.AddItemAsync(company);
        }
        catch (Exception)
        {

        }
    }
    #endregion


    #region GET, SET PRIVATE PROPERTIES
    public string Endpoint
    {
        get
        {
            return _endpoint;
        }
        set
        {
            if (!value.StartsWith("https://"))
            {
                _endpoint = "https://";
            }
            else
            {
                IsValidSeverUrl = true;
                _endpoint = value.Trim();
            }

            OnPropertyChanged(nameof(Endpoint));
        }
    }

    /// <summary>
    /// The raw input is compared with the stored trimmed value. So typing "bob " when "bob" is
    /// stored still stores "bob" again and raises the change notice.
    /// </summary>
    public string UserName
    {
        get { return _username; }
        set
        {
            if (value == _username)
            {
                return;
            }

            _username = value.Trim();
            IsValidUserName = true;
            OnPropertyChanged(nameof(UserName));
        }
    }

    public string Password
    {
        get { return _password; }
        set
        {
            if (value == _password)
            {
                return;
            }

            // The password is kept as typed, spaces included.
            _password = value;
            IsValidPassword = true;
            OnPropertyChanged(nameof(Password));
        }
    }

    /// <summary>
    /// Follows the same trim, compare and flag-reset pattern as UserName. Format is only checked by
    /// Validators.ValidateAfm when the command runs.
    /// </summary>
    public string Afm
    {
        get { return _afm; }
        set
        {
            if (value == _afm)
            {
                return;
            }

            _afm = value.Trim();
            IsValidAfm = true;
            OnPropertyChanged(nameof(Afm));
        }
    }

    /// <summary>
    /// The branch code is trimmed the same way. The command checks only that it is not empty.
    /// </summary>
    public string BranchCode
    {
        get { return _branchCode; }
        set
        {
            if (value == _branchCode)
            {
                return;
            }

            _branchCode = value.Trim();
            IsValidBranchCode = true;
            OnPropertyChanged(nameof(BranchCode));
        }
    }
    #endregion
}
