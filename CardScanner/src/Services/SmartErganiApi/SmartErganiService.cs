/*
 * Sends requests to the clocking gateway: fetching the company and posting a card. Before each
 * request it asks IKronosService for a valid token, passing forceRefresh through. The gateway
 * address itself is supplied inside the ...ESmart methods of IRestClient.
 */
using CardScanner.Services.Kronos;
using CardScanner.Services.RestFactory;
using HRMobileAPIs.DTO;
using HRMobileAPIs.DTO.SmartErgani;

namespace CardScanner.Services.SmartErganiApi
{
    /// <summary>
    /// Calls the clocking gateway at App.serverData.EndPoint with a valid Kronos token.
    /// </summary>
    public class SmartErganiService : ISmartErganiService
    {
        private readonly IRestClient _restClient;
        private readonly IKronosService _kronosService;

        public SmartErganiService(IRestClient restClient, IKronosService kronosService)
        {
            _restClient = restClient;
            _kronosService = kronosService;
        }

        public async Task<PostResultWithData<GetCompanySmart>> GetCompany(bool forceRefresh = false)
        {
            // The refresh result is discarded, so the gateway call goes ahead even when the
            // refresh failed.
            await _kronosService.GetValidKronosToken(forceRefresh);
            return await _restClient.GetAsyncESmart<GetCompanySmart>("api/company");
        }

        public async Task<PostResultWithData<CheckInResponseSmart>> PostCard(Card card, bool forceRefresh = false)
        {
            await _kronosService.GetValidKronosToken(forceRefresh);
            return await _restClient.PostAsyncESmart<CheckInResponseSmart>("api/card", card);
        }
    }
}
