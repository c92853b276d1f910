/*
 * Signs a user in against the Kronos service, with an optional one-time-password step, then picks
 * a subscription and a company branch and stores the session. AuthenticateSSOAsync and
 * IsConfirmedLoginSSOAsync block on LoginAsync or VerifyOtpAsync and return a ReturnedData whose
 * LoginNavigationActionType tells the caller which page to show next. When more than one
 * subscription or branch qualifies, the caller receives the list in Parameter and comes back
 * through OnSubscriptionSelection or OnBranchSelection, both of which lead through GetCompanyData
 * or straight to storage. State is shared through static App members (tokenData, profile,
 * serverData, CompanyView, isMfaEnabled) and the selectedSubs field, which OnAuthenticatedSucceded
 * reads when it stores everything.
 */
using System.Globalization;
using System.Net;
using CardScanner.Helpers;
using CardScanner.Models.Entities;
using CardScanner.Models.LocalStorage;
using CardScanner.Services.InitAppService;
using CardScanner.Services.Kronos;
using CardScanner.Services.SmartErganiApi;
using CardScanner.Utilities;
using EpsilonHR.API.Security;
using HRMobileAPIs.DTO;
using HRMobileAPIs.DTO.Kronos;
using HRMobileAPIs.DTO.SmartErgani;
using CardScanner.Extensions;
using Serilog;

namespace CardScanner.Services.Login;

public class LoginSSOService : ILoginSSOService
{
    private readonly IKronosService _kronosService;
    private readonly ISmartErganiService _smartErganiService;
    private readonly IStartUpApplicationService _startUpApplicationService;
    /// <summary>
    /// Holds the subscription chosen in this sign-on; GetCompanyData sets it after a good company
    /// response and OnSubscriptionSelection sets it again. While it is null,
    /// OnAuthenticatedSucceded stores no subscription data.
    /// </summary>
    private SubscriptionData selectedSubs;
    public LoginSSOService(IKronosService kronosService, ISmartErganiService smartErganiService, IStartUpApplicationService startUpApplicationService)
    {
        _kronosService = kronosService;
        _smartErganiService = smartErganiService;
        _startUpApplicationService = startUpApplicationService;
    }

    /// <summary>
    /// Re-checks credentials for the user already in App.profile without choosing a subscription or
    /// company; the returned task is already completed because all work is done synchronously
    /// inside.
    /// </summary>
    public Task<ReturnedData> IsConfirmedLoginSSOAsync(string kronosEmail, string kronosPassword,
        LoginNavigationActionType loginNavigationActionType, object otpData = null)
    {
        var returnedData = new ReturnedData();

        // The != comparison is ordinal and case sensitive, so an address that differs from the
        // profile only in letter case is refused here and Success stays false.
        if (kronosEmail != App.profile.Email)
        {
            // The snackbar is posted to the main thread and not awaited; the result returns at
            // once with the same message in InfoMessage.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await CustomAlert.CustomAlertHandler.DisplayCustomSnackBarAsync(AlertType.Error,
                    Resources.Languages.AppResources.UserNotMatch);
            });
            returnedData.InfoMessage = Resources.Languages.AppResources.UserNotMatch;
            return Task.FromResult(returnedData);
        }

        try
        {
            PostResultWithData<KronosAccessInfo> loginResult = null;

            if (otpData == null)
            {
                // The async login runs on a thread-pool thread and the caller blocks until it
                // ends; an exception inside reaches the catch below wrapped in an
                // AggregateException.
                Task.Run(async () => { loginResult = await LoginAsync(kronosEmail, kronosPassword); }).Wait();
            }
            else
            {
                // otpData is expected to be a tuple whose first item is the KronosAccessInfo
                // handed out earlier as Parameter with ShowOtpPage and whose second item is the
                // entered code; any other type throws InvalidCastException, which ends in the
                // connection-error result.
                var returnedDataOtp = (Tuple<object, string>)otpData;
                Task.Run(async () => { loginResult = await VerifyOtpAsync(returnedDataOtp); }).Wait();
            }

            if (loginResult != null && loginResult.HttpStatus == (int)HttpStatusCode.OK && loginResult.Succeeded &&
                loginResult.Data != null)
            {
                // First pass of a two-factor login: with no code supplied, the caller gets
                // ShowOtpPage and the access info, and no token is stored yet. The caller then
                // calls again with the tuple described above.
                if (loginResult.Data.ΤwoFactorAuthenticationEnabled && otpData == null)
                {
                    App.isMfaEnabled = true;
                    returnedData.Success = true;
                    returnedData.InfoMessage = string.Empty;
                    returnedData.LoginNavigationActionType = LoginNavigationActionType.ShowOtpPage;
                    returnedData.Parameter = loginResult.Data;
                    return Task.FromResult(returnedData);
                }

                // Tokens are replaced only after a response that passed every check above,
                // including the two-factor step.
                App.tokenData = new TokenData
                {
                    Token = loginResult.Data?.Jwt,
                    JwtRefreshToken = loginResult.Data?.JwtRefreshToken
                };
                App.profile.Email = kronosEmail;

                returnedData.Success = true;
                returnedData.InfoMessage = string.Empty;
                // On success the navigation action passed in by the caller is returned unchanged.
                returnedData.LoginNavigationActionType = loginNavigationActionType;
                returnedData.Parameter = null;
            }
            else
            {
                returnedData.Success = false;
                // When loginResult or its error title is null, the message is just "* ", since
                // concatenating null adds nothing.
                returnedData.InfoMessage = "* " + loginResult?.ApiErrors?.Title;
                returnedData.LoginNavigationActionType = LoginNavigationActionType.DoNothing;
                returnedData.Parameter = null;
            }

            return Task.FromResult(returnedData);
        }
        catch (Exception ex)
        {
            returnedData.Success = false;
            returnedData.InfoMessage = Resources.Languages.AppResources.ErrorConnectingToTheServer;
            returnedData.LoginNavigationActionType = LoginNavigationActionType.DoNothing;
            returnedData.Parameter = null;

            Log.Error(ex,
                $"CardScanner - IsConfirmedLoginSSOAsync Exception Message: {ex.Message} -Inner Exception: {ex.InnerException} - Stack Trace: {ex.StackTrace}");

            return Task.FromResult(returnedData);
        }
    }



    /// <summary>
    /// Full sign-on: logs in or verifies the code, then decides the next step by the number of
    /// active subscriptions (none, one, or several).
    /// </summary>
    public Task<ReturnedData> AuthenticateSSOAsync(string kronosEmail, string kronosPassword, object otpData = null)
    {
        var returnedData = new ReturnedData();
        PostResultWithData<KronosAccessInfo> loginResult = null;

        try
        {

            if (otpData == null)
            {
                Task.Run(async () => { loginResult = await LoginAsync(kronosEmail, kronosPassword); }).Wait();
            }
            else
            {
                var returnedDataOtp = (Tuple<object, string>)otpData;
                Task.Run(async () => { loginResult = await VerifyOtpAsync(returnedDataOtp); }).Wait();
            }

            if (loginResult != null && loginResult.HttpStatus == (int)HttpStatusCode.OK && loginResult.Succeeded &&
                loginResult.Data != null)
            {
                // The flag is cleared only on a successful response. On a failed call it keeps its
                // earlier value, and that value picks ShowOtpPage or DoNothing below.
                if (!loginResult.Data.ΤwoFactorAuthenticationEnabled)
                {
                    App.isMfaEnabled = false;
                }

                if (loginResult.Data.ΤwoFactorAuthenticationEnabled && otpData == null)
                {
                    App.isMfaEnabled = true;
                    returnedData.Success = true;
                    returnedData.InfoMessage = string.Empty;
                    returnedData.LoginNavigationActionType = LoginNavigationActionType.ShowOtpPage;
                    returnedData.Parameter = loginResult.Data;
                    return Task.FromResult(returnedData);
                }

                App.tokenData = new TokenData
                {
                    Token = loginResult.Data?.Jwt,
                    JwtRefreshToken = loginResult.Data?.JwtRefreshToken
                };
                App.profile.Email = kronosEmail;

                // Only subscriptions whose Status equals Status.Success count. For example,
                // statuses Success, something else, Success give two active ones, which leads to
                // the selection sheet below.
                var activeSubscriptions = loginResult.Data.Subscriptions.Where(t => t.Status == (int)Status.Success)
                    .ToList();

                var defaultSubscription = activeSubscriptions.FirstOrDefault();

                var totalActiveSubscription = activeSubscriptions.Count();

                // With no active subscription the tokens are already in App.tokenData, but the
                // result fails; during a two-factor flow the caller stays on the OTP page.
                if (totalActiveSubscription == 0)
                {
                    returnedData.Success = false;
                    returnedData.InfoMessage = Resources.Languages.AppResources.NoActiveSubscription;
                    returnedData.LoginNavigationActionType =
                        App.isMfaEnabled ? LoginNavigationActionType.ShowOtpPage : LoginNavigationActionType.DoNothing;
                    _ = CustomAlert.CustomAlertHandler.DisplayCustomSnackBarAsync(AlertType.Error,
                        Resources.Languages.AppResources.NoActiveSubscription);
                }

                if (totalActiveSubscription == 1)
                {
                    // Same profile and endpoint setup as OnSubscriptionSelection, done here
                    // because the one subscription is chosen without asking.
                    App.serverData.EndPoint = Constants.ClockingEndPoint;

                    App.profile.SubscriptionName = defaultSubscription?.Name;
                    App.profile.SubscriptionExpirationDate =
                        defaultSubscription?.ExpirationDate.ToString("dd/MM/yyyy",
                            CultureInfo.InvariantCulture);
                    App.profile.AppIdentifier = defaultSubscription?.AppIdentifier;

                    // The whole result is replaced by what GetCompanyData returns, so the company
                    // and branch checks decide the outcome from here on.
                    Task.Run(async () =>
                    {
                        returnedData = await GetCompanyData(defaultSubscription);
                    }).Wait();
                }

                // Parameter carries the active subscriptions; the caller shows them and passes the
                // chosen one to OnSubscriptionSelection.
                if (totalActiveSubscription >= 2)
                {
                    returnedData.Success = true;
                    returnedData.InfoMessage = string.Empty;
                    returnedData.LoginNavigationActionType = LoginNavigationActionType.ShowCustomActionSheetPopup;
                    returnedData.Parameter = activeSubscriptions;
                }
            }
            else
            {
                returnedData.Success = false;
                returnedData.InfoMessage = "* " + loginResult?.ApiErrors?.Title;
                // A failed call during a two-factor flow keeps the user on the OTP page by
                // default.
                returnedData.LoginNavigationActionType =
                    App.isMfaEnabled ? LoginNavigationActionType.ShowOtpPage : LoginNavigationActionType.DoNothing;

                // && binds tighter than ||, so this reads as Unauthorized, or BadRequest while
                // two-factor is on. A 401 sends DoNothing even mid-OTP; a 400 without two-factor
                // already had DoNothing from the line above.
                if (loginResult.HttpStatus == (int)HttpStatusCode.Unauthorized || loginResult.HttpStatus == (int)HttpStatusCode.BadRequest && App.isMfaEnabled)
                {
                    returnedData.LoginNavigationActionType = LoginNavigationActionType.DoNothing;
                }


                returnedData.Parameter = null;
            }

            return Task.FromResult(returnedData);
        }
        catch (Exception ex)
        {
            returnedData.Success = false;
            returnedData.InfoMessage = Resources.Languages.AppResources.ErrorConnectingToTheServer;
            // Same fallback as a failed response: stay on the OTP page while two-factor is on.
            returnedData.LoginNavigationActionType = App.isMfaEnabled? LoginNavigationActionType.ShowOtpPage : LoginNavigationActionType.DoNothing;
            returnedData.Parameter = null;

            Log.Error(ex,
                $"CardScanner - AuthenticateSSOAsync Exception Message: {ex.Message} -Inner Exception: {ex.InnerException} - Stack Trace: {ex.StackTrace}");

            return Task.FromResult(returnedData);
        }
    }

    /// <summary>
    /// Fetches the company from the SmartErgani service, checks it, and decides by branch count
    /// whether to finish sign-on, fail, or ask for a branch.
    /// </summary>
    async Task<ReturnedData> GetCompanyData(SubscriptionData selectedSubscription)
    {
        var returnedData = new ReturnedData();
        try
        {
            PostResultWithData<GetCompanySmart> getCompanySmartResult = null;

            // A fetch exception only fills the failure fields here; the result stays null, the
            // else branch below matches none of its status checks, and this message survives.
            try
            {
                getCompanySmartResult = await GetCompanyDataSSOAsync();
            }
            catch (Exception ex)
            {
                returnedData.Success = false;
                returnedData.InfoMessage = Resources.Languages.AppResources.InabilityRetrieveDataFromServer;
                returnedData.LoginNavigationActionType =
                    App.isMfaEnabled ? LoginNavigationActionType.ShowOtpPage : LoginNavigationActionType.DoNothing;
                Log.Error(ex,
                    $"CardScanner - GetCompanyData Exception Message: {ex.Message} -Inner Exception: {ex.InnerException} - Stack Trace: {ex.StackTrace}");
            }

            if (getCompanySmartResult != null && getCompanySmartResult.HttpStatus == (int)HttpStatusCode.OK &&
                getCompanySmartResult.Succeeded && getCompanySmartResult.Data != null)
            {
                // App.CompanyView is set before validation, so an incomplete company is still held
                // there when the failure result returns.
                var companyView = new CompanyView(getCompanySmartResult.Data);
                App.CompanyView = companyView;
                selectedSubs = selectedSubscription;

                if (companyView != null)
                {
                    // A company without its Ergani id, VAT number or name ends the sign-on here.
                    if (!companyView.ErganiID.IsNotNullValue() || !companyView.CompanyAFM.IsNotNullValue() || !companyView.CompanyName.IsNotNullValue())
                    {
                        returnedData.Success = false;
                        returnedData.InfoMessage = Resources.Languages.AppResources.IncompleteCompanyInformation;
                        returnedData.LoginNavigationActionType = 
                            App.isMfaEnabled ? LoginNavigationActionType.ShowOtpPage : LoginNavigationActionType.DoNothing;
                        returnedData.Parameter = null;
                        return returnedData;
                    }
                }

                // The branch count checks below run after the company field check.
                var companyBranches = getCompanySmartResult.Data.Branches;
                var totalBranches = companyBranches.Count();

                // No branch means no finished sign-on; the company was fetched but nothing is
                // stored.
                if (totalBranches == 0)
                {
                    returnedData.Success = false;
                    returnedData.InfoMessage = Resources.Languages.AppResources.NoAvailableBranch;
                    returnedData.LoginNavigationActionType = App.isMfaEnabled
                        ? LoginNavigationActionType.ShowOtpPage
                        : LoginNavigationActionType.DoNothing;
                    returnedData.Parameter = null;
                }

                // Exactly one branch finishes sign-on without asking: session data, then company,
                // then the login type.
                if (totalBranches == 1)
                {
                    // The storage writes finish before the company is saved, and their exceptions
                    // reach the catch below.
                    await OnAuthenticatedSucceded();
                    Task.Run(async () => { await SaveCompany(App.CompanyView); }).Wait();

                    // The login type is written to preferences as well as to App, so it outlives
                    // this run.
                    Preferences.Set("LoginType", (int)LoginType.SSO);
                    App.loginType = LoginType.SSO;

                    returnedData.Success = true;
                    returnedData.InfoMessage = string.Empty;
                    // RebuildNavigationTree tells the caller sign-on is complete and the main
                    // pages can be built.
                    returnedData.LoginNavigationActionType = LoginNavigationActionType.RebuildNavigationTree;
                    returnedData.Parameter = null;
                }

                // Parameter carries the branch list; the caller passes the chosen branch to
                // OnBranchSelection.
                if (totalBranches >= 2)
                {
                    returnedData.Success = true;
                    returnedData.InfoMessage = string.Empty;
                    returnedData.LoginNavigationActionType = LoginNavigationActionType.ShowCustomActionSheetPopup;
                    returnedData.Parameter = companyBranches;
                }
            }
            else
            {
                returnedData.Success = false;
                // Maps a failed status to a message: 406 shows the server's own ErrorMsg, 503 a
                // server-unavailable text, 401 returns GoBack, and any other positive status, such
                // as 500, becomes a popup built by Utils.ShowErrorHttp. A null result matches none
                // of these.
                if (getCompanySmartResult?.HttpStatus != null && getCompanySmartResult.HttpStatus > 0 &&
                    getCompanySmartResult.HttpStatus == (int)HttpStatusCode.NotAcceptable)
                {
                    returnedData.InfoMessage = "* " + getCompanySmartResult?.ErrorMsg;
                    returnedData.LoginNavigationActionType = App.isMfaEnabled
                        ? LoginNavigationActionType.ShowOtpPage
                        : LoginNavigationActionType.DoNothing;
                }
                else if (getCompanySmartResult?.HttpStatus != null && getCompanySmartResult.HttpStatus > 0 &&
                         getCompanySmartResult.HttpStatus == (int)HttpStatusCode.ServiceUnavailable)
                {
                    returnedData.InfoMessage = Resources.Languages.AppResources.ServerNotAvailable;
                    returnedData.LoginNavigationActionType = App.isMfaEnabled
                        ? LoginNavigationActionType.ShowOtpPage
                        : LoginNavigationActionType.DoNothing;
                }
                else if (getCompanySmartResult?.HttpStatus != null && getCompanySmartResult.HttpStatus > 0 &&
                         getCompanySmartResult.HttpStatus == (int)HttpStatusCode.Unauthorized)
                {
                    returnedData.InfoMessage = Resources.Languages.AppResources.ΕrrorWhileConnecting;
                    returnedData.LoginNavigationActionType = LoginNavigationActionType.GoBack;
                }
                else if (getCompanySmartResult?.HttpStatus != null && getCompanySmartResult.HttpStatus > 0)
                {
                    returnedData.LoginNavigationActionType =
                        LoginNavigationActionType.ShowCustomPopup;
                    returnedData.Parameter = Utils.ShowErrorHttp((System.Net.HttpStatusCode)getCompanySmartResult.HttpStatus, "");
                }
            }
        }
        catch (Exception ex)
        {
            // Any other exception, including from storage, is reported as a popup built for
            // HttpStatusCode.Gone.
            returnedData.Success = false;
            returnedData.LoginNavigationActionType = LoginNavigationActionType.ShowCustomPopup;
            returnedData.Parameter = Utils.ShowErrorHttp(System.Net.HttpStatusCode.Gone, "");
            Log.Error(ex,
                $"CardScanner - GetCompanyData Exception Message: {ex.Message} -Inner Exception: {ex.InnerException} - Stack Trace: {ex.StackTrace}");
        }

        return returnedData;
    }

    /// <summary>
    /// Continues sign-on after the user picks one of several subscriptions; it sets the same
    /// profile fields as the single-subscription path, then runs the company step.
    /// </summary>
    public async Task<ReturnedData> OnSubscriptionSelection(SubscriptionData selectedSubscription)
    {
        App.serverData.EndPoint = Constants.ClockingEndPoint;

        App.profile.SubscriptionName = selectedSubscription?.Name;
        // Formatted with the invariant culture as two-digit day, two-digit month and four-digit
        // year separated by slashes, whatever the device locale; a null subscription leaves this
        // null.
        App.profile.SubscriptionExpirationDate =
            selectedSubscription?.ExpirationDate.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
        App.profile.AppIdentifier = selectedSubscription?.AppIdentifier;

        var returnedData = await GetCompanyData(selectedSubscription);

        // GetCompanyData has already set this on a good response; setting it here also covers the
        // failure paths.
        selectedSubs = selectedSubscription;
        return returnedData;
    }

    /// <summary>
    /// Finishes sign-on after the user picks a branch; session data is stored first, then the
    /// company with the chosen branch.
    /// </summary>
    public async Task<ReturnedData> OnBranchSelection(Branch selectedBranch)
    {
        var returnedData = new ReturnedData();
        await OnAuthenticatedSucceded();
        Preferences.Set("LoginType", (int)LoginType.SSO);
        App.loginType = LoginType.SSO;

        // The branch fields are written into App.CompanyView before SaveCompany runs, so the
        // stored company carries the chosen branch.
        App.CompanyView.BranchΑΑ = selectedBranch.BranchAA;
        App.CompanyView.BranchName = selectedBranch.BranchName;

        try
        {
            await SaveCompany(App.CompanyView);
        }
        catch (Exception)
        {
        }

        returnedData.Success = true;
        returnedData.InfoMessage = string.Empty;
        returnedData.LoginNavigationActionType = LoginNavigationActionType.RebuildNavigationTree;
        returnedData.Parameter = null;
        return returnedData;
    }

    #region Helpers

    /// <summary>
    /// Wraps the address and password in KronosCredentials and returns the service response as is.
    /// </summary>
    private async Task<PostResultWithData<KronosAccessInfo>> LoginAsync(string kronosEmail, string kronosPassword)
    {
        var credentials = new KronosCredentials
        {
            Email = kronosEmail,
            Password = kronosPassword
        };
        return await _kronosService.LoginToItem(credentials);
    }

    private async Task<PostResultWithData<GetCompanySmart>> GetCompanyDataSSOAsync()
    {
        return await _smartErganiService.GetCompany(false);
    }

    /// <summary>
    /// Removes the first stored company, if any, then adds the given one.
    /// </summary>
    private async Task SaveCompany(CompanyView company)
    {
        var companyPersisted = await App.dbStoreCompanyView.GetItemsAsync(false);
        if (companyPersisted != null)
        {
            var companyView = companyPersisted.FirstOrDefault();
            if (companyView != null) await App.dbStoreCompanyView.DeleteItemAsync(companyView.CompanyID);
        }

        await App.dbStoreCompanyView.AddItemAsync(company);
    }

    /// <summary>
    /// Stores token, server data and, when chosen, the subscription, then rebuilds the profile hash
    /// and saves the profile. The hash is built after the sign-on steps have set the profile
    /// fields, and the profile is saved with it.
    /// </summary>
    private async Task OnAuthenticatedSucceded()
    {
        await _startUpApplicationService.AddTokenData(App.tokenData);
        await _startUpApplicationService.AddServerData(App.serverData);
        if (selectedSubs != null) await _startUpApplicationService.AddSubscriptionData(selectedSubs);
        App.profile.HashCode = await App.profile.BuildHashCodeAsync();
        await App.profileStorage.UpdateNewAppProfile(App.profile);
    }

    /// <summary>
    /// Sends the entered code together with the authorization code from the first login response;
    /// Item2 is the code typed by the user.
    /// </summary>
    private async Task<PostResultWithData<KronosAccessInfo>> VerifyOtpAsync(Tuple<object, string> returnedDataOtp)
    {
        var kronosAccessInfo = (KronosAccessInfo)returnedDataOtp.Item1;
        var authorizationCode = kronosAccessInfo.ΑuthorizationCode;
        var request = new KronosVerifyOtpRequest
        {
            Token = returnedDataOtp.Item2,
            RememberMe = true
        };

        return await _kronosService.VerifyOtpToken(request, authorizationCode);
    }

    #endregion
}
