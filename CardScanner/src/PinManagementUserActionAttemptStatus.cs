/*
 * Result of a PIN management action; NoUserAction is the zero, default value.
 */
namespace CardScanner
{
    public enum PinManagementUserActionAttemptStatus
    {
        NoUserAction,
        Failed,
        Succeeded
    }
}
