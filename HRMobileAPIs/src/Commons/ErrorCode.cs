/*
 * Error categories for PostResult; any set value marks a result as failed.
 */
namespace HRMobileAPIs.Commons
{
    public enum ErrorCode
    {
        ArgumentMissing,
        DoesNotExist,
        AlreadyExist,
        InvalidReference,
        BusinessLogicError,
        /// <summary>
        /// The explicit 98 makes GenericExceptionError 99, while the earlier members are 0 to 4.
        /// </summary>
        GenericError = 98,
        GenericExceptionError
    }
}
