namespace CardScanner
{
    /// <summary>
    /// Ids of the flyout menu items built by UpdateFlyoutItemsService (the Sync item has Id 1).
    /// </summary>
    public enum EFlyoutItems
    {
        SyncButton = 1
    }
}
