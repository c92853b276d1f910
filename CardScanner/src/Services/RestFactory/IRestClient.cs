/*
 * Every HTTP call returns PostResultWithData<T>. The ESmart variants take only a url, the header
 * variants add a header string, and the rest take an endpoint and a url.
 */
using HRMobileAPIs.DTO;
using System.Threading.Tasks;

namespace CardScanner.Services.RestFactory
{
    public interface IRestClient
    {
        Task<PostResultWithData<T>> GetAsyncESmart<T>(string url);
        Task<PostResultWithData<T>> PostAsyncESmart<T>(string url, object data);

        Task<PostResultWithData<T>> PostAsyncWithHeader<T>(string endPoint, string url, object data, string header);
        Task<PostResultWithData<T>> GetAsyncWithHeader<T>(string endPoint, string url, string header);

        /// <summary>
        /// A call passing only an endpoint and a url binds to the overload without HttpCallOptions,
        /// because C# prefers a candidate that needs no default arguments.
        /// </summary>
        Task<PostResultWithData<T>> GetAsync<T>(string endPoint, string url, HttpCallOptions httpCallOptions = HttpCallOptions.UnAuthorized);
        Task<PostResultWithData<T>> PostAsync<T>(string endPoint, string url, object data, HttpCallOptions httpCallOptions = HttpCallOptions.UnAuthorized);

        Task<PostResultWithData<T>> GetAsync<T>(string endPoint, string url);
        Task<PostResultWithData<T>> PostAsync<T>(string endPoint, string url, object data);
    }




}
