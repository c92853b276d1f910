/*
 * Wraps three health and version probes. Two go to App.serverData.EndPoint through the on-premise
 * login service as authorized calls, and one goes through the REST client. Each returns the result
 * wrapper unchanged, so callers must check status, success and data themselves.
 */
using CardScanner.Services.Login;
using CardScanner.Services.RestFactory;
using HRMobileAPIs.DTO;
using HRMobileAPIs.DTO.HRAPI;

namespace CardScanner.Services.CheckApiConnectivityService
{
    public class CheckApiConnectivityService : ICheckApiConnectivityService
    {
        private readonly IRestClient _restClientService;
        private readonly ILoginOnPremiseService _loginOnPremiseService;

        public CheckApiConnectivityService(IRestClient restClientService, ILoginOnPremiseService loginOnPremiseService)
        {
            _restClientService = restClientService;
            _loginOnPremiseService = loginOnPremiseService;
        }

        public async Task<PostResultWithData<ApiInfo>> CheckCardscannerApi()
        {
            // App.serverData.EndPoint is read at call time, so server data must already be loaded
            // into App before this is called.
            return await _loginOnPremiseService.GetSourceAsync<ApiInfo>(App.serverData.EndPoint, "api/GetApiVersion", HttpCallOptions.Authorized);
        }
        public async Task<PostResultWithData<GetBackendVersion>> GetBackendVersion()
        {
            // This uses the same endpoint and authorization as the API version probe and differs
            // only in route and result type.
            return await _loginOnPremiseService.GetSourceAsync<GetBackendVersion>(App.serverData.EndPoint, "api/GetBackendVersion", HttpCallOptions.Authorized);
        }
        public async Task<PostResultWithData<string>> CheckSmartApi()
        {
            return await _restClientService.GetAsyncESmart<string>("health");
        }
    }
}
