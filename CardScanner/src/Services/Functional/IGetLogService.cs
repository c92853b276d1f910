/*
 * Sends logs synchronously and fetches the API version asynchronously as a string.
 */
using System.Threading.Tasks;

namespace CardScanner.Services.Functional
{
    public interface IGetLogService
    {
        void SendLogs();
        Task<string> GetApiVersion();
    }
}
