/*
 * Check-in outcome values; Success is the zero default, and the rest follow declaration order.
 */
namespace CardScanner
{
    public enum CheckInStatus
    {
        Success,
        Failure,
        Pending,
        HitOnTheSameTime,
        NeedsConfirmation,
        NoNetwork,
        AlreadyIn,
        OutWithInRange,
    }
}
