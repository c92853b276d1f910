/*
 * Syncs pending data, manually or not, and returns a pair of bools. It also deletes old data and
 * updates the flyout's last-sync text.
 */
using CardScanner.Models.LocalStorage;
using System;
using System.Threading.Tasks;

namespace CardScanner.Services.SyncDataService
{
    public interface ISyncService
    {
        Task<Tuple<bool, bool>> SyncPendingData(bool isManual = false);

        Task DeleteOldDataAsync();

        void UpdateLastSyncAtFlyout(string lastCheck, bool isSynced = false);
    }
}
