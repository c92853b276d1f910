namespace EpsilonHR.API.Security
{
    /// <summary>
    /// Status of a subscription returned by the Kronos sign-in; only Success counts as active, and
    /// a status the reply leaves out (0) does not.
    /// </summary>
    public enum Status
    {
        Success = 1
    }
}
