/*
 * Fills a FlyoutMasterPageModel's menu items and its header section.
 */
namespace CardScanner.Services.InitFlyoutItems
{
    public interface IUpdateFlyoutItemsService
    {
        void InitializeFlyoutItems(FlyoutMasterPageModel masterPageModel);

        void InitializeHeaderSection(FlyoutMasterPageModel masterPageModel);
    }
}
