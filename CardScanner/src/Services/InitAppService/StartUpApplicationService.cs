/*
 * Keeps subscription, settings, server and token records in the local database and mirrors them
 * into App's static fields. Add methods clear a table that has rows and then insert the new item,
 * so each table holds a single record after an Add. Get methods return the first stored row, or
 * build one from Preferences values and insert it. DeleteData clears session tables and also wipes
 * app settings, the check-in log and log files when the stored HashCode differs from the current
 * profile's. Storage comes from App.ServiceProvider in the constructor, so the provider must be
 * built before this service is created.
 */
using CardScanner.Models.LocalStorage;
using CardScanner.Services.Storage;
using CardScanner.Utilities;

namespace CardScanner.Services.InitAppService
{
    public class StartUpApplicationService : IStartUpApplicationService
    {
        private readonly IDBStorage dBStorage;
        public StartUpApplicationService()
        {
            dBStorage = App.ServiceProvider.GetService<IDBStorage>();
        }

        public async Task<bool> AddSubscriptionData(SubscriptionData subscriptionData)
        {
            try
            {
                List<SubscriptionData> dataCollection = await dBStorage.GetAllItemsAsync<SubscriptionData>();
                { if (dataCollection != null && dataCollection.Count > 0) { await dBStorage.DeleteAllRows("SubscriptionData"); } }
                    await dBStorage.AddItemAsync(subscriptionData);
                return true;
            }
            catch
            {
                // Any failure in reading, clearing or inserting is reported as false rather than
                // thrown.
                return false;
            }
        }
        public Task<SettingsData> GetAndInitAppSettings()
        {
            Task<List<SettingsData>> dataCollectionSettingsData = dBStorage.GetAllItemsAsync<SettingsData>();
            SettingsData settingsData;
            // The read is not awaited; .Result blocks the calling thread until the rows are
            // loaded.
            if (dataCollectionSettingsData != null && dataCollectionSettingsData.Result.Count > 0)
            {
                settingsData = dataCollectionSettingsData.Result.FirstOrDefault();

                // This is a one-time switch: the first call that finds stored settings flips the
                // camera view between ZXing and Native. The preference flag then stops it from
                // flipping again.
                if (!Preferences.Get("IsCameraViewTypeSwitched", false))
                {
                    settingsData.CameraViewType = settingsData.CameraViewType == (int)CameraViewType.ZXing ? (int)CameraViewType.Native : (int)CameraViewType.ZXing;
                    Preferences.Set("IsCameraViewTypeSwitched", true);
                }

            }
            else
            {
                // With no stored row, defaults come from Preferences keys: always-on display and
                // back camera first default to true, and the confirmation page to false. Warning
                // sound and quick mode start off, and the new row is inserted without awaiting.
                settingsData = new SettingsData();
                settingsData.AlwaysOnDisplay = Preferences.Get("AlwaysOnDisplay", true);
                settingsData.IsBackCameraEnabledFirst = Preferences.Get("IsBackCameraEnabledFirst", true);
                settingsData.MustShowIntermediateConfirmationPage = Preferences.Get("MustShowIntermediateConfirmationPage", false);
                settingsData.IsWarningSoundEnabled = false;
                settingsData.IsQuickModeEnabled = false; //Always off when user install updated version

                dBStorage.AddItemAsync(settingsData);
            }
            return Task.FromResult(settingsData);
        }

        public async Task<bool> AddSettingsData(SettingsData settingsData)
        {
            try
            {
                List<SettingsData> dataCollectionSettingsData = await dBStorage.GetAllItemsAsync<SettingsData>();
                { if (dataCollectionSettingsData != null && dataCollectionSettingsData.Count > 0) { await dBStorage.DeleteAllRows("SettingsData"); } }
                await dBStorage.AddItemAsync(settingsData);
                // App.settingsData is replaced only after the insert has succeeded, so a failure
                // leaves the in-memory settings unchanged.
                App.settingsData = settingsData;
                return true;
            }
            catch
            {
                return false;
            }
        }

        public async Task<bool> DeleteSettingsData(SettingsData settingsData)
        {
            try
            {
                await dBStorage.DeleteItemAsync(settingsData);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public Task<ServerData> GetServerData()
        {
            Task<List<ServerData>> dataCollectionServerData = dBStorage.GetAllItemsAsync<ServerData>();
            ServerData serverData;
            if (dataCollectionServerData != null && dataCollectionServerData.Result.Count > 0)
            {
                serverData = dataCollectionServerData.Result.FirstOrDefault();
            }
            else
            {
                serverData = new ServerData();
                // The endpoint falls back to an empty string when the preference is not set.
                serverData.EndPoint = Preferences.Get("EndPoint", "");

                dBStorage.AddItemAsync(serverData);
            }
            return Task.FromResult(serverData);
        }
        public async Task<bool> AddServerData(ServerData serverData)
        {
            try
            {
                List<ServerData> dataCollectionServerData = await dBStorage.GetAllItemsAsync<ServerData>();
                { if (dataCollectionServerData != null && dataCollectionServerData.Count > 0) { await dBStorage.DeleteAllRows("ServerData"); } }
                await dBStorage.AddItemAsync(serverData);
                // App.serverData is what CheckApiConnectivityService reads its endpoint from, so
                // it changes only once the new row is stored.
                App.serverData = serverData;
                return true;
            }
            catch
            {
                return false;
            }
        }

        public async Task<bool> ReplaceEndPoints(string endPoint)
        {
            try
            {
                ServerData serverData = new ServerData();
                serverData.EndPoint = endPoint;
                // Only the endpoint is set, so every other ServerData field takes its default when
                // the stored row and App.serverData are replaced.
                return await AddServerData(serverData);
            }
            catch
            {
                return false;
            }
        }

        public async Task<bool> DeleteServerData(ServerData serverData)
        {
            try
            {
                await dBStorage.DeleteItemAsync(serverData);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public Task<TokenData> GetTokenData()
        {
            Task<List<TokenData>> dataCollectionTokenData = dBStorage.GetAllItemsAsync<TokenData>();
            TokenData tokenData;
            if (dataCollectionTokenData != null && dataCollectionTokenData.Result.Count > 0)
            {
                tokenData = dataCollectionTokenData.Result.FirstOrDefault();

                //Token must not begin with Bearer at this point
                if (tokenData.Token.Contains("Bearer "))
                {
                    // Stored tokens are kept without the prefix, so "Bearer abc" becomes "abc" and
                    // is passed to AddItemAsync again without awaiting.
                    tokenData.Token = tokenData.Token.Replace("Bearer ", "");

                    //Update token
                    dBStorage.AddItemAsync(tokenData);
                }
            }
            else
            {
               Profile profile = null;
               // With no stored token, the profile is read by blocking on a worker-thread task,
               // and its refresh token is copied below when a profile exists.
               Task.Run(async () => profile = await App.profileStorage.GetProfileAsync()).Wait();

                tokenData = new TokenData();
                tokenData.Token = Preferences.Get("Token", "");
                tokenData.JwtRefreshToken = string.Empty;

                //Token must not begin with Bearer at this point
                tokenData.Token = tokenData.Token.Replace("Bearer ", "");

                if (profile != null) { tokenData.JwtRefreshToken = profile.JwtRefreshToken; }

                dBStorage.AddItemAsync(tokenData);
            }
            return Task.FromResult(tokenData);
        }
        public async Task<bool> AddTokenData(TokenData tokenData)
        {
            try
            {
                // The delete and insert run in order on a worker thread while the caller blocks. A
                // failed delete is ignored, so the insert still happens.
                Task.Run(async () =>
                {
                    try
                    {
                        await dBStorage.DeleteAllRows("TokenData");
                    }
                    catch (Exception ex)
                    {}

                    await dBStorage.AddItemAsync(tokenData);
                }).Wait();

                //Must wait so the updated accetoken row will be fetched
                await Task.Delay(100);

                // The row is reread through GetTokenData, so App.tokenData matches what is stored,
                // with any "Bearer " prefix already removed.
                Task.Run(async () => App.tokenData = await GetTokenData()).Wait();//Set token data on App to be used in this session

                return true;
            }
            catch
            {
                return false;
            }
        }

        public async Task<bool> DeleteTokenData(TokenData tokenData)
        {
            try
            {
                await dBStorage.DeleteItemAsync(tokenData);
                return true;
            }
            catch
            {
                return false;
            }
        }
        public async Task<bool> DeleteAppData()
        {
            try
            {
                // Settings are reset through storage and the check-in log is cleared. Settings are
                // then reloaded into App.settingsData, and a default row is created if none
                // remains.
                await dBStorage.ResetSettingsDataExceptSelectedLanguage();
                await dBStorage.DeleteAllRows("CheckInOutLog");

                Task.Run(async () => App.settingsData = await GetAndInitAppSettings()).Wait();

                return true;
            }
            catch
            {
                return false;
            }
        }

        public async Task<bool> DeleteData()
        {
            try
            {
                // The stored hash is read before any table is cleared. For example, stored "A"
                // against profile "B" counts as a different user and wipes app data and logs,
                // while equal values keep them; string.Compare also returns 0 when both are null.
                string hashCode = Preferences.Get("HashCode", "");

                await dBStorage.DeleteAllRows("TokenData");
                await dBStorage.DeleteAllRows("ServerData");
                await dBStorage.DeleteAllRows("SubscriptionData");
                await dBStorage.DeleteAllRows("CompanyView");
                await dBStorage.DeleteAllRows("ApplicationPin");
                // The stored application PIN is set up again right after its table is emptied.
                PinManagementUtilities.InitializeStoredApplicationPin();

                if (string.Compare(hashCode, App.profile.HashCode) != 0) 
                { 
                    await DeleteAppData(); DeleteLogFiles(); 
                }//different logged user

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Removes the Logs folder recursively, together with the info.txt report written by
        /// GetLogService. Errors are logged and not rethrown, so DeleteData still returns true.
        /// </summary>
        public void DeleteLogFiles()
        {
            try
            {
                //Delete Log Folder
                var cacheFolder = Path.Combine(FileSystem.CacheDirectory ?? "", "Logs");
                if (Directory.Exists(cacheFolder))
                {
                    Directory.Delete(cacheFolder, true);
                }

                //Delete info.txt file
                string filePath = Path.Combine(FileSystem.CacheDirectory, "info.txt");

                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, $"CardScanner - Delete logs with different login: {ex.Message} -Inner Exception: {ex.InnerException} - Stack Trace: {ex.StackTrace}");
            }
        }
    }
}
