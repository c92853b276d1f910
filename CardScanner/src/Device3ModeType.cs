/*
 * Direction modes; BothWays is the zero, default value.
 */
namespace CardScanner
{
    public enum Device3ModeType
    {
        BothWays,
        OnlyCheckIn,
        OnlyCheckOut,
    }
}
