/*
 * Sends the Kronos sign-in calls (login, token refresh, OTP verification and OTP generation)
 * through IRestClient to App.profile.EndPointKronos. The two OTP calls carry an authorisation code
 * as a header. GetValidKronosToken reads the shared App.tokenData to decide whether to refresh,
 * and on success replaces and stores it. Other services call it before they use the token.
 */
using System.Net;
using CardScanner.Models.Entities;
using CardScanner.Models.LocalStorage;
using CardScanner.Services.RestFactory;
using HRMobileAPIs.DTO;
using HRMobileAPIs.DTO.Kronos;

namespace CardScanner.Services.Kronos
{
    /// <summary>
    /// Calls the Kronos sign-in service at App.profile.EndPointKronos.
    /// </summary>
    public class KronosService : IKronosService
    {
        private readonly IRestClient _restClient;

        public KronosService(IRestClient restClient)
        {
            _restClient = restClient;
        }

        public async Task<PostResultWithData<KronosAccessInfo>> LoginToItem(KronosCredentials kronosCredentials)
        {
            return await _restClient.PostAsync<KronosAccessInfo>(App.profile.EndPointKronos, "api/auth/login", kronosCredentials);
        }

        public async Task<PostResultWithData<KronosRefreshTokenResults>> RefreshToken(KronosRefreshRequest kronosRefreshRequest)
        {
            return await _restClient.PostAsync<KronosRefreshTokenResults>(App.profile.EndPointKronos, "api/auth/refresh-token", kronosRefreshRequest);
        }

        /// <summary>
        /// Refreshes the token when forced or when it has five minutes or less left (as the
        /// on-premise token); a new pair replaces App.tokenData and is stored.
        /// </summary>
        public async Task<PostResultWithData<KronosRefreshTokenResults>> GetValidKronosToken(bool forceRefresh = false)
        {
            // For example, with the time now 12:00 UTC, an expiry at 12:06 returns a made-up OK
            // with null Data and no request is sent. An expiry at 12:04 is not after 12:05, so the
            // token is refreshed.
            if (!forceRefresh && App.tokenData.JwtExpiration > DateTime.UtcNow.AddMinutes(5))
                return new PostResultWithData<KronosRefreshTokenResults> { HttpStatus = (int)HttpStatusCode.OK };

            var result = await RefreshToken(new KronosRefreshRequest
            {
                Token = App.tokenData.Token,
                RefreshToken = App.tokenData.JwtRefreshToken
            });

            // Only a 200 reply with data replaces the token pair. A failed refresh leaves
            // App.tokenData and the stored copy as they were, and the result is returned either
            // way.
            if (result.HttpStatus == (int)HttpStatusCode.OK && result.Data != null)
            {
                App.tokenData = new TokenData
                {
                    Token = result.Data.Jwt,
                    JwtRefreshToken = result.Data.JwtRefreshToken
                };
                // Persists the new pair through the startup service so that it is there on the
                // next launch.
                await App.startUpApplicationService.AddTokenData(App.tokenData);
            }

            return result;
        }

        public async Task<PostResultWithData<KronosAccessInfo>> VerifyOtpToken(KronosVerifyOtpRequest kronosVerifyOtpRequest, string headerΑuthorizationCode)
        {
            return await _restClient.PostAsyncWithHeader<KronosAccessInfo>(App.profile.EndPointKronos, "api/auth/verify-otp", kronosVerifyOtpRequest, headerΑuthorizationCode);
        }

        public async Task<PostResultWithData<ResponseRawString>> GenerateOtpToken(string headerΑuthorizationCode)
        {
            return await _restClient.GetAsyncWithHeader<ResponseRawString>(App.profile.EndPointKronos, "api/auth/generate-otp", headerΑuthorizationCode);
        }
    }
}
