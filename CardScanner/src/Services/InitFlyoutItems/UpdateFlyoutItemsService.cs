/*
 * Builds the flyout menu and its header. InitializeFlyoutItems replaces the page model's menu with
 * five fixed entries. InitializeHeaderSection loads the single stored company into the shared
 * App.CompanyView, which the check-in service also reads, and formats its VAT and branch text.
 */
using CardScanner.Models.Entities.Flyout;
using CardScanner.Models.LocalStorage;
using CardScanner.Resources.Languages;
using CardScanner.Utilities;
using CardScanner.ViewModels.Flyouts.SyncPendingObjects;

namespace CardScanner.Services.InitFlyoutItems;

public class UpdateFlyoutItemsService : IUpdateFlyoutItemsService
{
    public void InitializeFlyoutItems(FlyoutMasterPageModel masterPageModel)
    {
        // Called before any AppResources title below is read.
        Utils.WhichLanguageToSet();

        // The sync entry reads the LastCheck preference. When it is empty, the subtitle is empty,
        // HasLastSyncCheck is false and the margin is only 10 on the left. When it holds a value
        // V, the subtitle is ItWasDoneOn, a space and V, HasLastSyncCheck is true, and the top
        // margin becomes -10.
        masterPageModel.MenuItems = new(new[]
        {
            new HRFlyoutPageFlyoutMenuItem
            {
                // A null resource title becomes an empty string for every entry; OrderNum rises in
                // steps of ten.
                Id = 0,
                OrderNum= 0,
                Title = AppResources.Home is null ? "" : AppResources.Home,
                IsSeparator = false,
                TargetType = typeof(MainPageModel),
                IconSource = "house_reg.png"
            },
            new HRFlyoutPageFlyoutMenuItem
            {
                Id = (int)EFlyoutItems.SyncButton,
                OrderNum= 10,
                Title = AppResources.Sync is null ? "" : AppResources.Sync,
                IsSeparator=true,
                TargetType = typeof(SyncPendingObjectsPageModel), IconSource = "arrows_rotate_reg.png",
                LastSyncCheck = Preferences.Get("LastCheck", string.Empty) == string.Empty ? "" : (AppResources.ItWasDoneOn + " " + Preferences.Get("LastCheck", string.Empty)),
                HasLastSyncCheck = string.IsNullOrEmpty(Preferences.Get("LastCheck", string.Empty) == string.Empty ? "" : (AppResources.ItWasDoneOn + " " + Preferences.Get("LastCheck", string.Empty))) ? false : true,
                FixMargin = string.IsNullOrEmpty(Preferences.Get("LastCheck", string.Empty) == string.Empty ? "" : (AppResources.ItWasDoneOn + " " + Preferences.Get("LastCheck", string.Empty))) ? new Thickness(10, 0, 0, 0) : new Thickness(10, -10, 0, 0)
            },
            new HRFlyoutPageFlyoutMenuItem
            {
                Id = 2,
                OrderNum= 20,
                Title = AppResources.Statements is null ? "" : AppResources.Statements,
                IsSeparator=true, TargetType = typeof(StatementsHistoryPageModel),
                IconSource = "list_check_reg.png"
            },
            new HRFlyoutPageFlyoutMenuItem
            {
                Id = 3,
                OrderNum = 30,
                Title = AppResources.PIN is null ? "" : AppResources.PIN,
                IsSeparator = true,
                TargetType = typeof(ApplicationPinManagementPageModel),
                IconSource = "lock_reg.png"
            },
            new HRFlyoutPageFlyoutMenuItem
            {
                Id = 4,
                OrderNum = 40,
                Title = AppResources.Settings is null ? "" : AppResources.Settings,
                IsSeparator = true,
                TargetType = typeof(SettingsPageModel),
                IconSource = "gear_reg.png"
            }
        });
    }

    public void InitializeHeaderSection(FlyoutMasterPageModel masterPageModel)
    {
        // Without the company store nothing is loaded, and the header texts keep their previous
        // values.
        if (App.dbStoreCompanyView is not null)
        {
            // Blocks until the company is read, so the assignments below see it.
            Task.Run(async () => { return App.CompanyView = await App.dbStoreCompanyView.GetUniqueCompany(); }).Wait();
            masterPageModel.Company = App.CompanyView;

            // The null-conditional reads leave the values blank when no company is stored, so only
            // the labels show.
            masterPageModel.CompanyAfmFullText = AppResources.VAT + ": " + masterPageModel.Company?.CompanyAFM;
            masterPageModel.BranchNameFullText = $"{AppResources.Αnnex}: ({masterPageModel.Company?.BranchΑΑ}) {masterPageModel.Company?.BranchName}";
        }
    }
}
