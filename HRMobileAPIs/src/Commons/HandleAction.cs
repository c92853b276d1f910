/*
 * Follow-up actions a caller can attach to a result through PostResultWithData.handleAction.
 */
namespace HRMobileAPIs.Commons
{
    public enum HandleAction
    {
        DoNothing,
        Relogin,
        OK,
        ReloopToProcess,
        ReloopToProcessNoToken,
        OnPremiseLoginSimply
    }
}
