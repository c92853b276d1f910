/*
 * Navigation step after a login attempt, passed to both IsConfirmedLogin methods.
 */
namespace CardScanner
{
    public enum LoginNavigationActionType
    {
        DoNothing,
        ShowCustomPopup,
        ShowCustomActionSheetPopup,
        RebuildNavigationTree,
        ShowPinPage,
        ShowOtpPage,
        GoBack
    }
}
