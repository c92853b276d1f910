/*
 * Loads and initializes the app settings. Adds, reads and deletes subscription, settings, server
 * and token records, mostly reporting the outcome as a bool.
 */
using CardScanner.Models.LocalStorage;
using CardScanner.Models;
using System.Threading.Tasks;

namespace CardScanner.Services.InitAppService
{
    public interface IStartUpApplicationService
    {
        Task<bool> AddSubscriptionData(SubscriptionData subscriptionData);
        Task<SettingsData> GetAndInitAppSettings();
        Task<bool> AddSettingsData(SettingsData settingsData);
        Task<bool> DeleteSettingsData(SettingsData settingsData);
        Task<ServerData> GetServerData();
        Task<bool> AddServerData(ServerData serverData);
        Task<bool> DeleteServerData(ServerData serverData);
        Task<TokenData> GetTokenData();
        Task<bool> AddTokenData(TokenData tokenData);
        Task<bool> DeleteTokenData(TokenData tokenData);
        Task<bool> DeleteData();
        Task<bool> DeleteAppData();
        /// <summary>
        /// DeleteLogFiles is the only synchronous member; every other member returns a Task.
        /// </summary>
        void DeleteLogFiles();

        Task<bool> ReplaceEndPoints(string endPoint);
    }
}
