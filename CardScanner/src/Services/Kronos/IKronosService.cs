/*
 * Manages the Kronos token lifecycle. It logs in with credentials, refreshes tokens, fetches a
 * valid token with an optional forced refresh, and generates and verifies OTP tokens.
 */
using CardScanner.Models.Entities;
using HRMobileAPIs.DTO;
using HRMobileAPIs.DTO.Kronos;
using System.Threading.Tasks;

namespace CardScanner.Services.Kronos
{
    public interface IKronosService
    {
        Task<PostResultWithData<KronosAccessInfo>> LoginToItem(KronosCredentials kronosCredentials);

        Task<PostResultWithData<KronosRefreshTokenResults>> RefreshToken(KronosRefreshRequest kronosRefreshRequest);

        Task<PostResultWithData<KronosRefreshTokenResults>> GetValidKronosToken(bool forceRefresh = false);

        /// <summary>
        /// Both OTP calls take a header authorization code that is separate from any request body.
        /// </summary>
        Task<PostResultWithData<KronosAccessInfo>> VerifyOtpToken(KronosVerifyOtpRequest kronosVerifyOtpRequest, string headerΑuthorizationCode);

        Task<PostResultWithData<ResponseRawString>> GenerateOtpToken(string headerΑuthorizationCode);
    }
}
