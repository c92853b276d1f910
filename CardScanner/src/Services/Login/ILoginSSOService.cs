/*
 * Handles SSO login with Kronos credentials and an optional OTP payload, plus handlers for
 * subscription and branch selection. Every member returns ReturnedData.
 */
using CardScanner.Models.Entities;
using CardScanner.Models.LocalStorage;
using HRMobileAPIs.DTO.SmartErgani;
using System.Threading.Tasks;

namespace CardScanner.Services.Login
{
    public interface ILoginSSOService
    {
        Task<ReturnedData> AuthenticateSSOAsync(string kronosEmail, string kronosPassword, object otpData = null);
        Task<ReturnedData> OnSubscriptionSelection(SubscriptionData selectedSubscription);
        Task<ReturnedData> OnBranchSelection(Branch selectedBranch);

        /// <summary>
        /// otpData is typed as object and defaults to null, as in AuthenticateSSOAsync.
        /// </summary>
        Task<ReturnedData> IsConfirmedLoginSSOAsync(string kronosEmail, string kronosPassword, LoginNavigationActionType loginNavigationActionType, object otpData = null);

    }
}
