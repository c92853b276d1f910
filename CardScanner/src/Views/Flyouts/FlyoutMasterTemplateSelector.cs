/*
 * Picks the flyout menu item template: the sync-button item gets SyncbuttonTemplate and every
 * other item gets NormalTemplate.
 */
using CardScanner.Models.Entities.Flyout;

namespace CardScanner.Views.Flyouts;

public class FlyoutMasterTemplateSelector : DataTemplateSelector
{
	public DataTemplate? NormalTemplate { get; set; }
	public DataTemplate? SyncbuttonTemplate { get; set; }

	protected override DataTemplate? OnSelectTemplate(object item, BindableObject container)
	{
        // An item is matched by comparing its Id with the SyncButton enum value.
        return (((HRFlyoutPageFlyoutMenuItem)item).Id == (int)EFlyoutItems.SyncButton)
            ? SyncbuttonTemplate
			:  NormalTemplate;
	}
}
