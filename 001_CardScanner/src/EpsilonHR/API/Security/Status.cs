namespace EpsilonHR.API.Security
{
    /// <summary>
    /// Status of a subscription returned by the Kronos sign-in; only Success counts as active.
    /// </summary>
    public enum Status
    {
        Success
    }
}
