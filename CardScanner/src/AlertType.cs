/*
 * Five alert kinds whose underlying values follow declaration order from zero, so reordering them
 * changes the numbers.
 */
namespace CardScanner
{
    public enum AlertType
    {
        Info,
        Error,
        Warning,
        Success,
        ErrorAndExit,
    }
}
