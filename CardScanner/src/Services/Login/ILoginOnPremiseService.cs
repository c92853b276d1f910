/*
 * Logs in against an on-premise endpoint and offers generic GET and POST helpers. It also handles
 * token refresh and validation, company data, the logo, device authorization checks and the API
 * version lookup. Results come wrapped in PostResultWithData, except the confirmed-login check,
 * which returns ReturnedData.
 */
using CardScanner.Models.Entities;
using HRMobileAPIs.DTO;
using HRMobileAPIs.DTO.HRAPI;
using HRMobileAPIs.DTO.SmartErgani;
using System.Threading.Tasks;

namespace CardScanner.Services.Login
{
    public interface ILoginOnPremiseService
    {
        Task<PostResultWithData<T>> GetSourceAsync<T>(string endPoint, string url, HttpCallOptions httpCallOptions);

        /// <summary>
        /// Unlike PostAndGetSourceAsync, this takes no HttpCallOptions.
        /// </summary>
        Task<PostResultWithData<T>> PostAndGetData<T>(string endPoint, string url, object param);

        Task<PostResultWithData<T>> PostAndGetSourceAsync<T>(string endPoint, string url, object param, HttpCallOptions httpCallOptions);

        /// <summary>
        /// Takes the credentials with a company tin and branch code, plus the navigation action to
        /// apply after login.
        /// </summary>
        Task<ReturnedData> IsConfirmedLoginOnPremiseAsync(string username, string password, string companyTin, string companyBranchCode, LoginNavigationActionType loginNavigationActionType);

        Task<PostResultWithData<LoginResponse>> LoginAsync(LoginRequest loginRequest, string endPoint);

        Task<PostResultWithData<GetCompanyDataResponse>> GetCompanyDataAsync(string _endpoint);

        Task<PostResultWithData<ApiRefreshTokenDataOnPremise>> RefreshTokenOnPremise(ApiRefreshTokenDataOnPremise apiRefreshToken, string endPoint);


        /// <summary>
        /// Takes only the token data, while RefreshTokenOnPremise also takes an endpoint.
        /// </summary>
        Task<PostResultWithData<ApiRefreshTokenDataOnPremise>> Refresh(ApiRefreshTokenDataOnPremise RefreshRequest);

        Task<PostResultWithData<ApiRefreshTokenDataOnPremise>> GetValidToken(bool forceRefresh = false);

        Task<PostResultWithData<ApiLogo>> GetApiLogo(string _endpoint);

        Task<PostResultWithData<ExtraCheckToAuthorize>> IsNeedsDeviceCheck(string _endpoint);

        Task<PostResultWithData<ExtraDeviceResponseIsAuthorize>> IsDeviceAuthorized(string _endpoint, string id);

        Task<PostResultWithData<ApiInfo>> GetApiVersion(string endPoint);

    }
}
