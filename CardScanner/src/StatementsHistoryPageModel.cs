/*
 * Backs a paged list of check-in/out records read from a local store. GetListFromDB keeps a sorted
 * in-memory copy of the records in listOfChecks and returns one chunk per call, tracking the next
 * chunk in IndexOfChunks, so callers reset that index before loading a first page and use AddItems
 * for later ones. SelectedIndex decides whether all records or only Pending ones are paged.
 * SyncManually pushes pending data through the sync service and, on success, reloads the list from
 * scratch; the last-sync text is read from the "LastCheck" preference.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CardScanner.Services.Storage;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Input;
using MvvmHelpers;
using Mopups.Services;
using CardScanner.Models.LocalStorage;
using CardScanner.Services.SyncDataService;
using CardScanner.Extensions;
using CardScanner.Resources.Languages;

namespace CardScanner
{
    public partial class StatementsHistoryPageModel : BaseHRPageModel
    {
        #region Private Props
        /// <summary>
        /// Index of the next chunk GetListFromDB returns; it goes up by one per non-empty page and
        /// is set back to 0 before a fresh first page.
        /// </summary>
        int IndexOfChunks;
        private readonly IDBStoreCheckInsOut<CheckInOutLog> _dBStoreCheckInOuts;
        private readonly ISyncService _syncService;
        #endregion

        #region Observable Properties
        [ObservableProperty]
        bool isRefreshing;

        [ObservableProperty]
        string lastCheck;

        [ObservableProperty]
        bool isLoading;

        [ObservableProperty]
        ObservableRangeCollection<CheckInOutLog> checkInOutLogs;

        /// <summary>
        /// Compared with SegmentStatus values in GetListFromDB to pick which records are paged.
        /// </summary>
        [ObservableProperty]
        int selectedIndex;


        int _lblPendingStatusFontSize;

        /// <summary>
        /// Sorted copy of the records from the store, shared by every page load; it is refilled
        /// only when empty or on a forced fetch.
        /// </summary>
        List<CheckInOutLog> listOfChecks = new List<CheckInOutLog>();

        public int LblPendingStatusFontSize
        {
            get
            {
                // Size depends on the device: 11 when App.IsJOYADevice, else 14 on Android and 13
                // elsewhere.
                if (App.IsJOYADevice)
                    return 11;

                else if (DeviceInfo.Platform == DevicePlatform.Android)
                    return 14;

                return 13;
            }
            set
            {
                _lblPendingStatusFontSize = value;
                OnPropertyChanged(nameof(LblPendingStatusFontSize));
            }
        }

        ObservableCollection<string> _statementsFilters;
        public ObservableCollection<string> StatementsFilters
        {
            // Each read builds a fresh two-item list holding the localized All and Pending labels.
            get => _statementsFilters = new ObservableCollection<string> { AppResources.All, AppResources.Pending };
            set
            {
                if (_statementsFilters != value)
                {
                    _statementsFilters = value;
                    OnPropertyChanged(nameof(StatementsFilters));
                }
            }
        }
        #endregion

        #region Contsructors
        public StatementsHistoryPageModel(IDBStoreCheckInsOut<CheckInOutLog> dBStoreCheckInOuts, ISyncService syncService)
        {
            _dBStoreCheckInOuts = dBStoreCheckInOuts;
            _syncService = syncService;
        }
        #endregion

        #region Methods
        public override Task Initialize()
        {
            LastCheck = AppResources.LastSync + ": " + Preferences.Get("LastCheck", string.Empty);

            return base.Initialize();
        }

        /// <summary>
        /// Loads the first page: resets the chunk index and makes GetListFromDB reload from the
        /// store, blocking until it finishes. The visible collection is replaced only when the page
        /// has items, so an empty or failed load keeps what was shown.
        /// </summary>
        void InitializeData(bool forceFetch = false)
        {
            IsRefreshing = true;
            LastCheck = AppResources.LastSync + ": " + Preferences.Get("LastCheck", string.Empty);
            IndexOfChunks = 0;

            var checkInOutLogs = new List<CheckInOutLog>();
            Task.Run(async () => checkInOutLogs = await GetListFromDB(forceFetch)).Wait();

            if (checkInOutLogs != null && checkInOutLogs.Count > 0)
                CheckInOutLogs = new ObservableRangeCollection<CheckInOutLog>(checkInOutLogs);

            IsRefreshing = false;
        }

        /// <summary>
        /// Pull-to-refresh rereads the store instead of using the cached records.
        /// </summary>
        [RelayCommand]
        void PullToRefresh()
        {
            InitializeData(true);
        }
        #endregion
        [RelayCommand]
        async Task ShowInfoPopup()
            => await MopupService.Instance.PushAsync(new StatementsPageInfosPopupPage(new StatementsPageInfosPopupPageModel()));

        /// <summary>
        /// Appends the chunk at the current IndexOfChunks; when none is left, GetListFromDB returns
        /// an empty list and nothing is added. CheckInOutLogs must already be set by an earlier
        /// load.
        /// </summary>
        public void AddItems()
        {
            var checkInOutLogs = new List<CheckInOutLog>();

            Task.Run(async () => checkInOutLogs = await GetListFromDB()).Wait();

            if (checkInOutLogs != null && checkInOutLogs.Count > 0)
                CheckInOutLogs.AddRange(checkInOutLogs);
        }
        public async Task<List<CheckInOutLog>> GetListFromDB(bool forceFetch = false)
        {
            try
            {
                // Reloads when the cache is empty or forceFetch is set; records are ordered newest
                // CreationDate first and, for equal dates, by descending Id.
                if (listOfChecks != null && (listOfChecks.Count == 0 | forceFetch))
                {
                    Task.Run(async () =>
                    {
                        var CheckInOuts = await _dBStoreCheckInOuts.GetItemsAsync(false);
                        listOfChecks.Clear();
                        listOfChecks.AddRange(CheckInOuts.OrderByDescending(x => x.CreationDate).ThenByDescending(x => x.Id));
                    }).Wait();
                }

                await Task.Delay(1);
                // Null rather than an empty list tells callers there are no records at all.
                if (listOfChecks == null || listOfChecks.Count == 0)
                    return null;

                // Pages hold ten entries. Filter 0 pages every record, filter 1 pages only records
                // still Pending, and any other index leaves the list empty, so an empty page
                // comes back.
                var listOfCheckInOutGroup = new List<List<CheckInOutLog>>();
                if (SelectedIndex == (int)SegmentStatus.All)
                {
                    listOfCheckInOutGroup = listOfChecks.SplitList(10).ToList();
                }

                else if (SelectedIndex == (int)SegmentStatus.Pending)
                {
                    listOfCheckInOutGroup = listOfChecks.Where(x => x.checkInStatus == CheckInStatus.Pending).ToList().SplitList(10).ToList();
                }

                var returnedCheckInOutGroup = new List<CheckInOutLog>();
                // Example: if SplitList(10) yields three chunks, calls with IndexOfChunks 0, 1 and
                // 2 return them in turn and a fourth call returns an empty list, since the index
                // has passed the last chunk.
                if (listOfCheckInOutGroup != null && listOfCheckInOutGroup.Count > 0 && IndexOfChunks <= listOfCheckInOutGroup.Count - 1)
                {
                    returnedCheckInOutGroup.AddRange(listOfCheckInOutGroup[IndexOfChunks]);
                    IndexOfChunks++;
                }


                return returnedCheckInOutGroup;
            }
            catch (Exception ex)
            {
                // Any failure, including one in the blocking reload, is logged and returned as
                // null, which callers treat like no records.
                Serilog.Log.Error(ex, $"CardScanner - GetListFromDB Message: {ex.Message} -Inner Exception: {ex.InnerException} - Stack Trace: {ex.StackTrace}");
                return null;
            }

        }

        /// <summary>
        /// Blocks on the sync service's pending-data sync; both tuple flags must be true for the
        /// list to be rebuilt and true returned, otherwise only the last-sync text is refreshed.
        /// </summary>
        public bool SyncManually()
        {
            var isSyncedManually = new Tuple<bool, bool>(false, false);

            Task.Run(async () => isSyncedManually = await _syncService.SyncPendingData(true)).Wait();

            if (isSyncedManually.Item1 && isSyncedManually.Item2)
            {
                UpdateUI();
                return true;
            }
            else
            {
                UpdateSyncTime();
                return false;
            }
        }

        /// <summary>
        /// After a successful sync the list is rebuilt from the store, the sync time refreshed and
        /// the no-network state cleared.
        /// </summary>
        void UpdateUI()
        {
            UpdateListOfStatements();

            UpdateSyncTime();

            NoNetworkDetected = false;
        }
        void UpdateSyncTime()
        {
            LastCheck = AppResources.LastSync + ": " + Preferences.Get("LastCheck", string.Empty);

            var lastSyncAt = AppResources.ItWasDoneOn + ": " + Preferences.Get("LastCheck", string.Empty);

            // The flyout shows the last-sync line only once a "LastCheck" value has been stored.
            bool isVisible = !string.IsNullOrEmpty(Preferences.Get("LastCheck", string.Empty));

            _syncService.UpdateLastSyncAtFlyout(lastSyncAt, isVisible);
        }

        /// <summary>
        /// Clearing the cache makes GetListFromDB reread the store, and resetting IndexOfChunks
        /// makes it return the first chunk again; ReplaceRange then swaps the contents in one step.
        /// </summary>
        public void UpdateListOfStatements()
        {
            var checkInOutLogs = new List<CheckInOutLog>();

            IndexOfChunks = 0;

            if (CheckInOutLogs != null)
                CheckInOutLogs.Clear();

            else
                CheckInOutLogs = new ObservableRangeCollection<CheckInOutLog>();


            if (listOfChecks != null)
                listOfChecks.Clear();

            else
                listOfChecks = new List<CheckInOutLog>();

            Task.Run(async () => checkInOutLogs = await GetListFromDB()).Wait();

            if (checkInOutLogs != null && checkInOutLogs.Count > 0)
                CheckInOutLogs.ReplaceRange(checkInOutLogs);
        }
    }
}
