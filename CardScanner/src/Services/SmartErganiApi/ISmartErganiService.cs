/*
 * Gets company data and posts a card, each with an optional forced refresh, returning
 * PostResultWithData.
 */
using System.Threading.Tasks;
using HRMobileAPIs.DTO;
using HRMobileAPIs.DTO.SmartErgani;

namespace CardScanner.Services.SmartErganiApi
{
    public interface ISmartErganiService
    {
        Task<PostResultWithData<GetCompanySmart>> GetCompany(bool forceRefresh = false);
        Task<PostResultWithData<CheckInResponseSmart>> PostCard(Card card, bool forceRefresh = false);
    }
}
