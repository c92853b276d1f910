/*
 * Where to navigate after PIN handling; DoNothing is the zero, default value.
 */
namespace CardScanner
{
    public enum PinNavigationActionType
    {
        DoNothing,
        NavigateToPinManagementPage,
        NavigateToStatementsHistoryPage,
        NavigateToSettingsSSOPage,
        NavigateToSettingsOnPremisePage,
    }
}
