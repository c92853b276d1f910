/*
 * Page model for the pending-sync page, adding nothing to its base class.
 */
namespace CardScanner.ViewModels.Flyouts.SyncPendingObjects;

public class SyncPendingObjectsPageModel : BaseHRPageModel
{
}
