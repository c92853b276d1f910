namespace CardScanner
{
    /// <summary>
    /// Who a check-in call came from; stored as the CFR of a log row. A Pending row is sent again
    /// by the sync only when its CFR is 1, 2 or null, so both values lie there.
    /// </summary>
    public enum CalledCFR
    {
        webapi = 1,
        notcheckin = 2
    }
}
