/*
 * Backs the app's flyout menu, holding its header fields, menu items and version text and routing
 * menu picks. The constructor resolves IUpdateFlyoutItemsService from the app-wide provider and
 * passes this instance to it to fill the menu and header. OnMenuItemSelected maps a page-model
 * type to one handler. Sync runs in the background and posts the last-sync text back to the flyout
 * on the main thread. Statements history and settings open directly when the app PIN is disabled,
 * and otherwise go through PinPage with a NavPinObject. Support opens a page, except on a JOYA
 * device, where logs are sent instead.
 */
using System.Collections.ObjectModel;
using CardScanner.Models.Entities.Flyout;
using CardScanner.Models.LocalStorage;
using CardScanner.Models.Navigation;
using CardScanner.Resources.Languages;
using CardScanner.Services.Functional;
using CardScanner.Services.InitFlyoutItems;
using CardScanner.Services.SyncDataService;
using CardScanner.Utilities;
using CardScanner.ViewModels.Flyouts.SyncPendingObjects;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace CardScanner;

public partial class FlyoutMasterPageModel : BaseHRPageModel
{
    #region -- Observable Properties --
    [ObservableProperty] private bool isLoggedIn;
    [ObservableProperty] private CompanyView? company;
    [ObservableProperty] private string companyAfmFullText;
    [ObservableProperty] private string branchNameFullText;
    [ObservableProperty] private ObservableCollection<HRFlyoutPageFlyoutMenuItem> menuItems;
    [ObservableProperty] private string applicationVersionNumber;
    #endregion

    #region -- Services --
    private readonly ISyncService _syncService;
    private readonly IUpdateFlyoutItemsService _updateFlyoutItemsService;
    private readonly IGetLogService _getLogService;
    #endregion

    #region -- Constructor --
    public FlyoutMasterPageModel(
        ISyncService syncService,
        IGetLogService getLogService)
    {
        _syncService = syncService;
        _getLogService = getLogService;
        // VersionTracking.CurrentVersion is the MAUI version string of the installed app.
        ApplicationVersionNumber = VersionTracking.CurrentVersion;

        // This service comes from App.ServiceProvider and not the constructor, and the two calls
        // below need it to be registered.
        _updateFlyoutItemsService = App.ServiceProvider.GetService<IUpdateFlyoutItemsService>();
        _updateFlyoutItemsService.InitializeFlyoutItems(this);
        _updateFlyoutItemsService.InitializeHeaderSection(this);

        Title = string.Empty;
    }
    #endregion

    #region -- Public Methods --
    /// <summary>
    /// Marks the user as logged in and navigates on the main thread, since both touch bound UI.
    /// </summary>
    public void InitializeApplicationFlow()
    {
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            IsLoggedIn = true;
            await Navigation.NavigateTo("//MainPage");
        });
    }

    /// <summary>
    /// A null or unmatched type does nothing but close the flyout. The handlers are async void and
    /// return at their first await, so only exceptions thrown before that reach this catch, which
    /// discards them. The finally block closes the flyout on every path, early returns included.
    /// </summary>
    public void OnMenuItemSelected(Type? targetType)
    {
        try
        {
            if (targetType is null)
                return;

            if (targetType == typeof(SyncPendingObjectsPageModel))
            {
                OnSyncPendingDataAction();
                return;
            }

            if (targetType == typeof(StatementsHistoryPageModel))
            {
                OnNavigateToStatementsHistoryPageAction();
                return;
            }

            if (targetType == typeof(ApplicationPinManagementPageModel))
            {
                OnNavigateToPinManagementPageAction();
                return;
            }

            if (targetType == typeof(SettingsPageModel))
            {
                OnNavigateToSettingsPageAction();
                return;
            }
        }
        catch
        {
        }
        finally
        {
            Shell.Current.FlyoutIsPresented = false;
        }
    }
    #endregion

    #region -- Actions & Commands --
    private void OnSyncPendingDataAction()
    {
        // Fire-and-forget, so the flyout closes without waiting for the sync to finish.
        _ = Task.Run(async () => await SyncAndUpdateUI());
    }
    #endregion

    #region -- Private Helpers --
    private async void OnNavigateToStatementsHistoryPageAction()
    {
        // A disabled PIN opens the page directly. Otherwise PinPage opens in ConfirmToProceed mode
        // and checks input against the stored decrypted PIN. PinNavigationActionType names the
        // page to open after a match.
        if (App.StoredApplicationPin.PinCodeStatus == PinCodeStatus.Disabled)
        {
            await Navigation.NavigateTo("StatementsHistoryPage",
                new Dictionary<string, object> { { "navigationParameterKey", null } });
        }
        else
        {
            var navObject = new NavPinObject
            {
                StoredApplicationPinId = null,
                DecreptedPinCodeToCompate = App.StoredApplicationPin.DecryptedPinCode,
                PinCode = null,
                PinCodePageType = PinCodePageType.ConfirmToProceed,
                PinNavigationActionType = PinNavigationActionType.NavigateToStatementsHistoryPage,
                LoginType = App.loginType,
                PinCodePageTitle = PinManagementUtilities.BuildPinCodePageTitle(PinCodePageType.ConfirmToProceed, PinConfirmToProceedPageType.StatementsHistoryPage),
                PinCodePageExplanationText = PinManagementUtilities.BuildPinCodePageSubtitle(PinCodePageType.ConfirmToProceed, PinConfirmToProceedPageType.StatementsHistoryPage),
                PinLoginCredentialsConfirmationPageTitle = PinManagementUtilities.BuildPinLoginCredentialsConfirmationPageTitle(PinCodePageType.ConfirmToProceed, PinConfirmToProceedPageType.None)
            };

            await Navigation.NavigateTo("PinPage", navObject);
        }
    }

    private async void OnNavigateToPinManagementPageAction()
    {
        await Navigation.NavigateTo("ApplicationPinManagementPage");
    }

    private async void OnNavigateToSettingsPageAction()
    {
        if (App.StoredApplicationPin.PinCodeStatus == PinCodeStatus.Disabled)
        {
            await Navigation.NavigateTo("SettingsPage");
        }
        else
        {
            // Same PIN flow as statements history, but the action type sends a match to the
            // settings SSO page.
            var navObject = new NavPinObject
            {
                StoredApplicationPinId = null,
                DecreptedPinCodeToCompate = App.StoredApplicationPin.DecryptedPinCode,
                PinCode = null,
                PinCodePageType = PinCodePageType.ConfirmToProceed,
                PinNavigationActionType = PinNavigationActionType.NavigateToSettingsSSOPage,
                LoginType = App.loginType,
                PinCodePageTitle = PinManagementUtilities.BuildPinCodePageTitle(PinCodePageType.ConfirmToProceed, PinConfirmToProceedPageType.SettingsPage),
                PinCodePageExplanationText = PinManagementUtilities.BuildPinCodePageSubtitle(PinCodePageType.ConfirmToProceed, PinConfirmToProceedPageType.SettingsPage),
                PinLoginCredentialsConfirmationPageTitle = PinManagementUtilities.BuildPinLoginCredentialsConfirmationPageTitle(PinCodePageType.ConfirmToProceed, PinConfirmToProceedPageType.None)
            };

            await Navigation.NavigateTo("PinPage", navObject);
        }
    }

    private async Task SyncAndUpdateUI()
    {
        var isSynced = false;

        try
        {
            // Blocking with Wait keeps this background thread until the sync finishes, so the
            // LastCheck read below sees its result. A failure surfaces as an AggregateException,
            // which the catch below logs.
            Task.Run(async () => await _syncService.SyncPendingData(true)).Wait();

            // An empty LastCheck means no sync is recorded: isSynced stays false and the flyout
            // text is empty. A stored value V gives ItWasDoneOn + " " + V.
            var lastCheck = Preferences.Get("LastCheck", string.Empty);
            var lastCheckFullText = !string.IsNullOrEmpty(lastCheck)
                ? AppResources.ItWasDoneOn + " " + lastCheck
                : string.Empty;

            isSynced = !string.IsNullOrEmpty(lastCheck);

            await Task.Delay(10);
            // This runs on a background thread, and the flyout is bound UI.
            MainThread.BeginInvokeOnMainThread(() => _syncService.UpdateLastSyncAtFlyout(lastCheckFullText, isSynced));
        }
        catch (Exception ex)
        {
            // On failure the error is logged and the flyout's last-sync text is left unchanged.
            Serilog.Log.Error(ex, $"CardScanner - SyncAndUpdateUI Message: {ex.Message} -Inner Exception: {ex.InnerException} - Stack Trace: {ex.StackTrace}");
        }
    }

    [RelayCommand]
    private void NavigateToSupportPage()
    {
        // JOYA devices send logs through IGetLogService in place of opening the support page.
        if (!App.IsJOYADevice)
        {
            DoStackNavigation();
            return;
        }

        _getLogService.SendLogs();
    }

    private void DoStackNavigation()
    {
        // The flyout is closed before the main-thread navigation is queued.
        Shell.Current.FlyoutIsPresented = false;

        MainThread.BeginInvokeOnMainThread(async () =>
        {
            await Navigation.NavigateTo("SupportPage",
                new Dictionary<string, object> { { "navigationParameterKey", null } });
        });
    }
    #endregion
}
