/*
 * ApplicationStart aliases None, so both share the value zero and compare equal.
 */
namespace CardScanner
{
    public enum PinConfirmToProceedPageType
    {
        None,
        StatementsHistoryPage,
        SettingsPage,
        ApplicationStart = None,
    }
}
