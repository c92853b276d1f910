/*
 * Probes the backends: each call returns a PostResultWithData that wraps card scanner API info,
 * the backend version, or the smart API's response text.
 */
using HRMobileAPIs.DTO;
using HRMobileAPIs.DTO.HRAPI;
using System.Threading.Tasks;

namespace CardScanner.Services.CheckApiConnectivityService
{
    public interface ICheckApiConnectivityService
    {
        Task<PostResultWithData<ApiInfo>> CheckCardscannerApi();
        Task<PostResultWithData<GetBackendVersion>> GetBackendVersion();
        Task<PostResultWithData<string>> CheckSmartApi();
    }
}
