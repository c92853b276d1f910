/*
 * Handles login against an on-premise server. It reads the server API version, signs in, and wraps
 * GET and POST calls so that authorized ones first go through GetValidToken. GetValidToken uses
 * the stored token's expiry and the server API version to decide whether to call the refresh
 * endpoint through Refresh. Refresh stores new tokens in App.tokenData and passes them to the
 * start-up service. A wrapped request is sent only when the token step reports ReloopToProcess or
 * ReloopToProcessNoToken; otherwise the token step's status and errors are returned instead. State
 * is shared through static App fields: the endpoint, the token data and the HRAPI version that
 * LoginAsync sets.
 */
using System.Net;
using CardScanner.Models.Entities;
using CardScanner.Models.LocalStorage;
using CardScanner.Services.Functional;
using CardScanner.Services.RestFactory;
using CardScanner.Utilities;
using CardScanner.ViewModels.Login;
using HRMobileAPIs;
using HRMobileAPIs.Commons;
using HRMobileAPIs.DTO;
using HRMobileAPIs.DTO.HRAPI;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Storage;
using SQLite;
using System;
using System.Threading.Tasks;

namespace CardScanner.Services.Login
{
    public class LoginOnPremiseService : ILoginOnPremiseService
    {

        /// <summary>
        /// Performs the HTTP calls; every method here passes an HttpCallOptions value telling it
        /// whether the call is authorized.
        /// </summary>
        private readonly IRestClient _restClient;
        /// <summary>
        /// Used only after a successful login, to save the logo from the login response on the
        /// device.
        /// </summary>
        private readonly ILogoService _logoService;

        public LoginOnPremiseService(IRestClient restClient, ILogoService logoService)
        {
            _restClient = restClient;
            _logoService = logoService;
        }

        /// <summary>
        /// Unauthorized calls go straight to the REST client; any other option runs the token check
        /// first and then always sends the GET as Authorized.
        /// </summary>
        public async Task<PostResultWithData<T>> GetSourceAsync<T>(string endPoint, string url, HttpCallOptions httpCallOptions)
        {

            if (httpCallOptions == HttpCallOptions.UnAuthorized)
            {
                return await this._restClient.GetAsync<T>(endPoint, url, httpCallOptions);
            }
            else
            {
                var returnData = new PostResultWithData<T>();

                // OnlyOnRanToCompletion means the continuation runs only if GetValidToken
                // completes normally; if it faults, the continuation is canceled and awaiting it
                // throws. Inside, the GET is blocked on with Wait so returnData is set before the
                // outer await finishes.
                await this.GetValidToken().ContinueWith(refreshToken =>
                {
                    // ReloopToProcessNoToken also sends the request: when the server version is
                    // below the target, GetValidToken returns that default and the GET still goes
                    // out as Authorized.
                    if (refreshToken.Result.handleAction == HandleAction.ReloopToProcess || refreshToken.Result.handleAction == HandleAction.ReloopToProcessNoToken)
                        Task.Run(async () => returnData = await this._restClient.GetAsync<T>(endPoint, url, HttpCallOptions.Authorized)).Wait();
                    else
                    {
                        // Any other action, such as OnPremiseLoginSimply after a 405 from the
                        // refresh endpoint, comes back with no Data so the caller can react to it.
                        returnData.handleAction = refreshToken.Result.handleAction;
                        returnData.HttpStatus = refreshToken.Result.HttpStatus;
                        returnData.ErrorMsg = refreshToken.Result.ErrorMsg;
                        returnData.ApiErrors = refreshToken.Result.ApiErrors;
                    }
                }, TaskContinuationOptions.OnlyOnRanToCompletion).ConfigureAwait(true);

                return returnData;
            }

        }

        /// <summary>
        /// Same token gating as GetSourceAsync, but there is no unauthorized branch: the POST is
        /// always sent as Authorized.
        /// </summary>
        public async Task<PostResultWithData<T>> PostAndGetData<T>(string endPoint, string url, object param)
        {
            var returnData = new PostResultWithData<T>();
            
            await this.GetValidToken().ContinueWith(refreshToken =>
            {
                if (refreshToken.Result.handleAction == HandleAction.ReloopToProcess || refreshToken.Result.handleAction == HandleAction.ReloopToProcessNoToken)
                    Task.Run(async () => returnData = await this._restClient.PostAsync<T>(endPoint, url, param
                        , HttpCallOptions.Authorized)).Wait();
                else
                {
                    returnData.handleAction = refreshToken.Result.handleAction;
                    returnData.HttpStatus = refreshToken.Result.HttpStatus;
                    returnData.ErrorMsg = refreshToken.Result.ErrorMsg;
                    returnData.ApiErrors = refreshToken.Result.ApiErrors;
                }
            }, TaskContinuationOptions.OnlyOnRanToCompletion).ConfigureAwait(true);
            

            return returnData;
        }

        /// <summary>
        /// POST counterpart of GetSourceAsync: UnAuthorized bypasses the token check, while any
        /// other option posts as Authorized after it.
        /// </summary>
        public async Task<PostResultWithData<T>> PostAndGetSourceAsync<T>(string endPoint, string url, object param, HttpCallOptions httpCallOptions)
        {
            if (httpCallOptions == HttpCallOptions.UnAuthorized)
            {
                return await this._restClient.PostAsync<T>(endPoint, url, param, httpCallOptions);
            }
            else
            {
                // Starts as null; on the send path it becomes whatever the client returns, and
                // only the failure path creates a new result to carry the token step's errors.
                PostResultWithData<T>? returnData = null;

                await this.GetValidToken().ContinueWith(refreshToken =>
                {
                    if (refreshToken.Result.handleAction == HandleAction.ReloopToProcess || refreshToken.Result.handleAction == HandleAction.ReloopToProcessNoToken)
                        Task.Run(async () => returnData = await this._restClient.PostAsync<T>(endPoint, url, param, HttpCallOptions.Authorized)).Wait();
                    else
                    {
                        returnData ??= new PostResultWithData<T>();

                        returnData.handleAction = refreshToken.Result.handleAction;
                        returnData.HttpStatus = refreshToken.Result.HttpStatus;
                        returnData.ErrorMsg = refreshToken.Result.ErrorMsg;
                        returnData.ApiErrors = refreshToken.Result.ApiErrors;

                    }
                }, TaskContinuationOptions.OnlyOnRanToCompletion).ConfigureAwait(true);

                return returnData;
            }

        }

        /// <summary>
        /// Fetches the API version first, because it chooses the login route and is stored in
        /// App.HRAPIVersion for GetValidToken's version check.
        /// </summary>
        public async Task<PostResultWithData<LoginResponse>> LoginAsync(LoginRequest loginRequest, string endPoint)
        {
            var loginDataResponse = new PostResultWithData<LoginResponse>();

            PostResultWithData<ApiInfo>? apiInfo = null;

            await GetApiVersion(endPoint).ContinueWith(t =>
            {
                apiInfo = t.Result;
                // The version call's HTTP status is kept, so if no version data arrives the caller
                // gets that status with no login data.
                loginDataResponse = new PostResultWithData<LoginResponse> { HttpStatus = apiInfo.HttpStatus };

                if (t.Result != null && t.Result.Data != null)
                {
                    App.HRAPIVersion = t.Result.Data.ApiVersion;

                    // For example, a server version that compares equal to or above the target
                    // posts to api/signin, and an older one posts to api/login.
                    string callName = Utils.CompareHRAPIVersions(App.HRAPIVersion, Utils.TargetApiVersionCompare) >= 0 ? "signin" : "login";

                    if (apiInfo != null)
                        Task.Run(async () => 
                        loginDataResponse = await PostAndGetSourceAsync<LoginResponse>(endPoint, "api/" + callName, loginRequest, HttpCallOptions.UnAuthorized)
                        ).Wait();

                }

            }, TaskContinuationOptions.OnlyOnRanToCompletion).ConfigureAwait(true);

            return loginDataResponse;
            
        }

        /// <summary>
        /// Maps the refresh outcome to a handleAction. A 200 with data stores the new tokens and
        /// returns ReloopToProcess, 405 returns OnPremiseLoginSimply, and anything else returns
        /// ReloopToProcessNoToken.
        /// </summary>
        public async Task<PostResultWithData<ApiRefreshTokenDataOnPremise>> Refresh(ApiRefreshTokenDataOnPremise RefreshRequest)
        {

            PostResultWithData<ApiRefreshTokenDataOnPremise>? postResultWithData = null;

            Task.Run(async () =>
                postResultWithData = await RefreshTokenOnPremise(RefreshRequest, App.serverData.EndPoint)
            ).Wait();

            if (postResultWithData != null && postResultWithData.Data != null && postResultWithData.HttpStatus == (int)HttpStatusCode.OK)
            {
                var tokenData = new TokenData
                {
                    Token = postResultWithData.Data.Token,
                    JwtRefreshToken = postResultWithData.Data.Refresh
                };

                // Replaces the in-memory token read by later GetValidToken calls, then hands the
                // same object to the start-up service to store.
                App.tokenData = tokenData;

                Task.Run(async () =>
                {
                    await App.startUpApplicationService.AddTokenData(tokenData);

                }).Wait();

                await Task.Delay(100);

                postResultWithData!.handleAction = HandleAction.ReloopToProcess;

            }
            else if (postResultWithData != null && postResultWithData.HttpStatus == (int)HttpStatusCode.MethodNotAllowed)
            {
                // The request wrappers return this action to their callers instead of sending the
                // request.
                postResultWithData!.handleAction = HandleAction.OnPremiseLoginSimply;
            }
            else
            {
                postResultWithData!.handleAction = HandleAction.ReloopToProcessNoToken;
            }

            return postResultWithData;
        }

        /// <summary>
        /// Sent unauthorized; the current token and refresh token travel in the request body
        /// instead.
        /// </summary>
        public async Task<PostResultWithData<ApiRefreshTokenDataOnPremise>> RefreshTokenOnPremise(ApiRefreshTokenDataOnPremise apiRefreshToken, string endPoint)
        {
            return await this.PostAndGetSourceAsync<ApiRefreshTokenDataOnPremise>(endPoint, "api/refreshtoken", apiRefreshToken, HttpCallOptions.UnAuthorized);
        }

        /// <summary>
        /// Defaults to ReloopToProcessNoToken. Token checks run only when the server API version is
        /// at or above the target; below it, no refresh is tried and callers still send their
        /// requests.
        /// </summary>
        public async Task<PostResultWithData<ApiRefreshTokenDataOnPremise>> GetValidToken(bool forceRefresh = false)
        {
            var postResultWithData = new PostResultWithData<ApiRefreshTokenDataOnPremise>
            {
                handleAction = HandleAction.ReloopToProcessNoToken
            };

            if (Utils.CompareHRAPIVersions(App.HRAPIVersion, Utils.TargetApiVersionCompare) >= 0)
            {
                var RefreshRequest = new ApiRefreshTokenDataOnPremise
                {
                    Token = App.tokenData?.Token,
                    Refresh = App.tokenData?.JwtRefreshToken,
                };

                // forceRefresh skips the expiry test. Without it, a missing or empty stored token
                // leaves the default NoToken action and nothing is refreshed.
                if (forceRefresh)
                {
                    Task.Run(async () =>
                        postResultWithData = await Refresh(RefreshRequest)
                    ).Wait();
                }
                else if (App.tokenData != null && App.tokenData.Token.Length > 0)
                {
                    // A token counts as valid only if it expires more than five minutes from now
                    // in UTC. For example, at 10:00 an expiry of 10:04 goes to Refresh, while
                    // 10:06 proceeds as is.
                    if (App.tokenData.JwtExpiration > DateTime.UtcNow.AddMinutes(5))
                    {
                        postResultWithData.handleAction = HandleAction.ReloopToProcess;
                    }
                    else if (App.tokenData.JwtExpiration <= DateTime.UtcNow.AddMinutes(5))
                    {
                        Task.Run(async () =>
                            postResultWithData = await Refresh(RefreshRequest)
                        ).Wait();
                    }
                }
                
                Task.WaitAll();
            }

            await Task.Delay(10);

            return postResultWithData;

        }

        public async Task<PostResultWithData<ApiLogo>> GetApiLogo(string _endpoint)
        {
            // Authorized, so it goes through the token check before the GET.
            return await this.GetSourceAsync<ApiLogo>(_endpoint, "api/Getlogo", HttpCallOptions.Authorized);
        }

        public async Task<PostResultWithData<ApiInfo>> GetApiVersion(string endPoint)
        {
            // Unauthorized because LoginAsync calls it before any token exists.
            return await this.GetSourceAsync<ApiInfo>(endPoint, "api/GetApiVersion", HttpCallOptions.UnAuthorized);
        }

        public async Task<PostResultWithData<GetCompanyDataResponse>> GetCompanyDataAsync(string _endpoint)
        {
            // Authorized GET, gated by GetValidToken like the logo call.
            return await this.GetSourceAsync<GetCompanyDataResponse>(_endpoint, "api/GetCompanyData", HttpCallOptions.Authorized);
        }

        public async Task<PostResultWithData<ExtraCheckToAuthorize>> IsNeedsDeviceCheck(string _endpoint)
        {
            // Authorized GET through the token check; the response type carries the server's
            // answer on whether an extra device check is needed.
            return await this.GetSourceAsync<ExtraCheckToAuthorize>(_endpoint, "api/Needsdevicecheck", HttpCallOptions.Authorized);
        }

        public async Task<PostResultWithData<ExtraDeviceResponseIsAuthorize>> IsDeviceAuthorized(string _endpoint, string id)
        {
            // Wraps the device id in ExtraDeviceInfo and posts it through PostAndGetData, which
            // always sends it authorized.
            return await this.PostAndGetData<ExtraDeviceResponseIsAuthorize>(_endpoint, "api/isauthorized", new ExtraDeviceInfo { DeviceId = id });
        }

        /// <summary>
        /// Builds the login request by putting the TIN in afm and the branch code in code. Success
        /// requires a 200 status, Succeeded, non-null Data and a non-empty token; in every other
        /// case the fresh ReturnedData is returned without those fields set.
        /// </summary>
        public async Task<ReturnedData> IsConfirmedLoginOnPremiseAsync(string username, string password,
            string companyTin, string companyBranchCode, LoginNavigationActionType loginNavigationActionType)
        {
            var returnedData = new ReturnedData();
            try
            {
                PostResultWithData<LoginResponse>? loginResult = null;

                Task.Run(async () =>
                {
                    var request = new LoginRequest
                    {
                        afm = companyTin,
                        username = username,
                        password = password,
                        code = companyBranchCode
                    };

                    loginResult = await LoginAsync(request, App.serverData.EndPoint);

                }).Wait();

                if (loginResult != null && loginResult.HttpStatus == (int)HttpStatusCode.OK && loginResult.Succeeded && loginResult.Data != null)
                {
                    if (!string.IsNullOrEmpty(loginResult?.Data?.token))
                    {
                        // The logo is saved before the success fields are set, so if saving
                        // throws, the catch returns the object with them unset.
                        _logoService.SaveLogoToDevice(loginResult.Data.logo);

                        returnedData.Success = true;
                        returnedData.InfoMessage = string.Empty;
                        returnedData.LoginNavigationActionType = loginNavigationActionType;
                        returnedData.Parameter = null;
                    }
                }

                // The same object comes back whether or not login succeeded; only the success path
                // fills it.
                return await Task.FromResult(returnedData);
            }
            catch
            {
                // Any exception from the login call or the logo save is swallowed here, and the
                // object is returned as filled so far.
                return await Task.FromResult(returnedData);
            }
        }


    }
}
