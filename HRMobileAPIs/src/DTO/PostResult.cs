/*
 * Result types for service calls. PostResult treats the absence of an ErrorCode as success, and
 * PostResultWithData adds a typed payload, two error-detail shapes and a follow-up HandleAction.
 */
using HRMobileAPIs.Commons;
using HRMobileAPIs.DTO.SmartErgani;

namespace HRMobileAPIs.DTO
{
    public class PostResult
    {
        public string RecordId { get; set; }
        public ErrorCode? ErrorCode { get; set; }
        public string ErrorMsg { get; set; }
        public int HttpStatus { get; set; }

        /// <summary>
        /// Any ErrorCode marks failure, even ArgumentMissing with value 0; only null means success.
        /// </summary>
        public bool Succeeded => !ErrorCode.HasValue;
    }

    public class PostResultWithData<T> : PostResult
    {
        public T Data { get; set; }
        public RestObjectResult RestObjectResult { get; set; }
        public ApiErrors ApiErrors { get; set; }
        /// <summary>
        /// Defaults to DoNothing, the zero value of the enum.
        /// </summary>
        public HandleAction handleAction { get; set; }
        public int CalledCFR { get; set; }
        public System.Func<T> ActionOnError;
    }

    public class RestObjectResult
    {
        public string type { get; set; }
        public string title { get; set; }
        public int status { get; set; }
        public string detail { get; set; }
        public string instance { get; set; }
        public string traceId { get; set; }
    }
}
