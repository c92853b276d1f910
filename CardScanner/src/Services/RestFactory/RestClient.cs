/*
 * Sends JSON GET and POST requests on top of HttpClient and folds each outcome into a
 * PostResultWithData<T> with Data, ErrorMsg, ApiErrors, RestObjectResult and HttpStatus, catching
 * failures that occur once the request is under way instead of letting them escape. Every request
 * method first clears DefaultRequestHeaders on this instance and then sets only its own headers,
 * so nothing from an earlier call carries over. Addresses come from BuildUrl, which joins an
 * endpoint (App.serverData.EndPoint or one the caller passes) with a relative path. Bearer tokens
 * are read from App.tokenData at call time, so a replaced token is used on the next request.
 */
using System.Net.Http.Headers;
using System.Net;
using System.Text;
using HRMobileAPIs.DTO;
using HRMobileAPIs.DTO.HRAPI;
using HRMobileAPIs.DTO.SmartErgani;
using Newtonsoft.Json;
using static HRMobileLib.Core.Lib;
using CardScanner.Extensions;
using CardScanner.Utilities;
using CardScanner.Models.Entities;

namespace CardScanner.Services.RestFactory;

//https://learn.microsoft.com/en-us/archive/msdn-magazine/2013/march/async-await-best-practices-in-asynchronous-programming
//One of the most common errors compared to the others, is: Not using ConfigureAwait(false) when you can
public class RestClient : HttpClient, IRestClient
{
    /// <summary>
    /// Each instance sets a 120-second timeout that bounds every request sent through the methods
    /// below.
    /// </summary>
    public RestClient()
    {
        InitializeTlsProtocol();
        Timeout = TimeSpan.FromSeconds(120);
    }

    /// <summary>
    /// Sends a GET to a path under App.serverData.EndPoint with a bearer token and the profile's
    /// identifier header. Only a 200 with a non-empty body that passes IsValidJson fills Data; any
    /// other 200 keeps Data at its default. A 401 sets a fixed ErrorMsg and tries ApiErrors from
    /// the body, a 406 puts the raw body in ErrorMsg, and other statuses put the body in ErrorMsg
    /// and also try ApiErrors.
    /// </summary>
    public async Task<PostResultWithData<T>> GetAsyncESmart<T>(string url)
    {
        // Clearing drops headers a previous call left on this shared instance, such as the
        // AuthorizationCode header of PostAsyncWithHeader, before this call adds its own.
        DefaultRequestHeaders.Clear();
        DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue
        {
            NoCache = true
        };
        // The header lines sit outside the try, so a null App.tokenData or App.profile raises to
        // the caller rather than landing in ErrorMsg.
        DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.tokenData.Token);
        DefaultRequestHeaders.Add(App.profile.ESmartHeaderName, App.profile.AppIdentifier);

        var restObjectDTO = new PostResultWithData<T>();
        try
        {
            using (HttpResponseMessage response = await GetAsync(BuildUrl(App.serverData.EndPoint, url)))
            {
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!string.IsNullOrEmpty(responseString))
                    {
                        if (responseString.IsValidJson())
                        {
                            // A deserialization failure here jumps to the outer catch, so ErrorMsg
                            // holds the parser's message and HttpStatus is never set.
                            restObjectDTO.Data = JsonConvert.DeserializeObject<T>(responseString);
                        }
                    }
                }
                else
                {
                    if (response.StatusCode == HttpStatusCode.Unauthorized) 
                    {
                        // The fixed text replaces the body, so callers can test ErrorMsg against
                        // this value to detect a 401.
                        restObjectDTO.ErrorMsg = "Unauthorized";
                        // A 401 body that is not valid JSON leaves ApiErrors unset; HttpStatus is
                        // still set below.
                        try
                        {
                            restObjectDTO.ApiErrors = JsonConvert.DeserializeObject<ApiErrors>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                        }
                        catch (Exception e) { }
                    }
                    else if (response.StatusCode == HttpStatusCode.NotAcceptable)
                    {
                        // Unlike the other failure branches, a 406 makes no attempt to parse
                        // ApiErrors.
                        restObjectDTO.ErrorMsg = await response.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        restObjectDTO.ErrorMsg = await response.Content.ReadAsStringAsync();
                        try
                        {
                            restObjectDTO.ApiErrors = JsonConvert.DeserializeObject<ApiErrors>(await response.Content.ReadAsStringAsync());
                        }//maybe someone else is saying something
                        catch (Exception e) { }
                    }
                }
                // Reached for every response status; only an exception before this point leaves
                // HttpStatus at its default value.
                restObjectDTO.HttpStatus = (int)response.StatusCode;
            }
        }
        catch (Exception ex)
        {
            restObjectDTO.ErrorMsg = ex.Message;
        }

        return restObjectDTO;
    }

    /// <summary>
    /// POSTs data as JSON to a path under App.serverData.EndPoint with the same bearer and
    /// identifier headers as GetAsyncESmart. Only 202, 406 and 409 are read as a T body; any other
    /// status, 200 included, takes the error branch, which stores the body in ErrorMsg and tries it
    /// as ApiErrors.
    /// </summary>
    public async Task<PostResultWithData<T>> PostAsyncESmart<T>(string url, object data)
    {
        DefaultRequestHeaders.Clear();
        DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue
        {
            NoCache = true
        };
        DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.tokenData.Token);
        DefaultRequestHeaders.Add(App.profile.ESmartHeaderName, App.profile.AppIdentifier);
        var serializerSettings = new JsonSerializerSettings();
        // The pattern gives millisecond precision and copies T and Z literally, so a DateTime is
        // written with its own clock time and no offset conversion.
        serializerSettings.DateFormatString = "yyyy-MM-ddTHH:mm:ss.fffZ";

        // Serialization runs before the try, so a failure to serialize data propagates to the
        // caller.
        StringContent hrAPIData = new StringContent(JsonConvert.SerializeObject(data, serializerSettings), Encoding.UTF8, "application/json");

        var restObjectDTO = new PostResultWithData<T>();
        try
        {
            var urlAdress = BuildUrl(App.serverData.EndPoint, url);
            using (HttpResponseMessage response = await PostAsync(urlAdress, hrAPIData))
            {
                if (response.StatusCode == HttpStatusCode.Accepted || 
                    response.StatusCode == HttpStatusCode.NotAcceptable ||
                    response.StatusCode == HttpStatusCode.Conflict)
                {
                    // A parse failure on one of these three statuses is caught below, which leaves
                    // HttpStatus unset.
                    restObjectDTO.Data = JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
                }
                else
                {
                    restObjectDTO.ErrorMsg = await response.Content.ReadAsStringAsync();
                    try
                    {
                        restObjectDTO.ApiErrors = JsonConvert.DeserializeObject<ApiErrors>(await response.Content.ReadAsStringAsync());
                    }//maybe someone else is saying something
                    catch (Exception e) { }
                }
                restObjectDTO.HttpStatus = (int)response.StatusCode;
            }
        }
        catch (Exception ex)
        {
            restObjectDTO.ErrorMsg = ex.Message;
        }

        return restObjectDTO;
    }

    #region External Method

    /// <summary>
    /// With Header only Auth Code From Header
    /// This Endpoint must be with some url from HR API
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="url"></param>
    /// <param name="data"></param>
    /// <param name="header"></param>
    /// <returns></returns>
    public async Task<PostResultWithData<T>> PostAsyncWithHeader<T>(string endPoint, string url, object data, string header)
    {
        // Sends data with only an AuthorizationCode header and no bearer token, to a caller-given
        // endpoint. Any 2xx status is parsed into Data; otherwise the body goes to ErrorMsg and
        // that same string is tried as ApiErrors. A null header is sent as an empty value.
        DefaultRequestHeaders.Clear();
        DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue
        {
            NoCache = true
        };
        DefaultRequestHeaders.Add("AuthorizationCode", header ?? "");

        var serializerSettings = new JsonSerializerSettings();
        serializerSettings.DateFormatString = "yyyy-MM-ddTHH:mm:ss.fffZ";

        var smartErganiData = new StringContent(JsonConvert.SerializeObject(data, serializerSettings), Encoding.UTF8, "application/json");

        var restObjectDTO = new PostResultWithData<T>();
        try
        {
            var urlAdress = BuildUrl(endPoint, url);
            using (HttpResponseMessage response = await PostAsync(urlAdress, smartErganiData))
            {
                if (response.IsSuccessStatusCode)
                {
                    var eitaApiResult = await response.Content.ReadAsStringAsync();
                    restObjectDTO.Data = JsonConvert.DeserializeObject<T>(eitaApiResult);
                }
                else
                {
                    restObjectDTO.ErrorMsg = await response.Content.ReadAsStringAsync();
                    try
                    {
                        // Parsing the stored ErrorMsg avoids reading the content a second time; a
                        // body that is not ApiErrors JSON simply leaves ApiErrors unset.
                        restObjectDTO.ApiErrors = JsonConvert.DeserializeObject<ApiErrors>(restObjectDTO.ErrorMsg);
                    }
                    //maybe someone else is saying something
                    catch (Exception e) { }
                }
                restObjectDTO.HttpStatus = (int)response.StatusCode;
            }
        }
        catch (Exception ex)
        {
            restObjectDTO.ErrorMsg = ex.Message;
        }

        return restObjectDTO;
    }

    /// <summary>
    /// With Header only Auth Code From Header
    /// This Endpoint must be with some url from HR API
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="url"></param>
    /// <param name="data"></param>
    /// <param name="header"></param>
    /// <returns></returns>
    public async Task<PostResultWithData<T>> GetAsyncWithHeader<T>(string endPoint, string url, string header)
    {
        // GETs with only an AuthorizationCode header and, on any 2xx status, returns the body
        // unparsed inside a ResponseRawString. The cast to T goes through object, so it succeeds
        // only when T is ResponseRawString or a type it converts to by reference; any other T
        // throws InvalidCastException, which the catch below reports in ErrorMsg.
        DefaultRequestHeaders.Clear();
        DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue
        {
            NoCache = true
        };
        DefaultRequestHeaders.Add("AuthorizationCode", header ?? "");

        var restObjectDTO = new PostResultWithData<T>();
        try
        {
            var urlAdress = BuildUrl(endPoint, url);
            using (HttpResponseMessage response = await GetAsync(urlAdress))
            {
                if (response.IsSuccessStatusCode)
                {
                    var eitaApiResult = await response.Content.ReadAsStringAsync();
                    T rawResult = (T)(object)new ResponseRawString
                    {
                        RawString = eitaApiResult
                    };
                    restObjectDTO.Data = rawResult;
                }
                else
                {
                    restObjectDTO.ErrorMsg = await response.Content.ReadAsStringAsync();
                    try
                    {
                        restObjectDTO.ApiErrors = JsonConvert.DeserializeObject<ApiErrors>(restObjectDTO.ErrorMsg);
                    }
                    //maybe someone else is saying something
                    catch (Exception e) { }
                }
                restObjectDTO.HttpStatus = (int)response.StatusCode;
            }
        }
        catch (Exception ex)
        {
            restObjectDTO.ErrorMsg = ex.Message;
        }

        return restObjectDTO;
    }

    /// <summary>
    /// Based on Custom HttpCallOptions , addHeader or not
    /// Also Common method to call HR Api based on 
    /// endpoint, converted like "1111.api:8080/" from Server Reponse back( if you don't have specific API , must leaved to Empty
    /// and full url to end point like "secure/user/"
    /// Data to be as object
    /// TimeOut inside of your context because its pick HRApi also !
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="url"></param>
    /// <param name="data"></param>
    /// <param name="httpCallOptions"></param>
    /// <returns></returns>
    public async Task<PostResultWithData<T>> GetAsync<T>(string endPoint, string url, HttpCallOptions httpCallOptions = HttpCallOptions.UnAuthorized)
    {
        // Adds a bearer token only for HttpCallOptions.Authorized, so by default no credential is
        // sent. A 200 body that fails IsValidJson is used only for api/GetApiVersion and
        // api/GetBackendVersion: its double quotes are stripped, the text is wrapped in ApiInfo or
        // GetBackendVersion, and GetValueGeneric turns it into T. For any other path such a body
        // leaves Data at its default.
        DefaultRequestHeaders.Clear();
        DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue
        {
            NoCache = true
        };
        if (httpCallOptions == HttpCallOptions.Authorized)
            DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.tokenData.Token);

        var restObjectDTO = new PostResultWithData<T>();
        try
        {
            var urlAdress = BuildUrl(endPoint, url);
            using (HttpResponseMessage response = await GetAsync(urlAdress))
            {
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var eitaApiResult = await response.Content.ReadAsStringAsync();
                    //string.Empty IsNull
                    if (!eitaApiResult.IsValidJson())
                    {
                        if (url == "api/GetApiVersion")
                        {
                            ApiInfo apiInfo = new ApiInfo
                            {
                                ApiVersion = eitaApiResult.Replace("\"", "")
                            };
                            restObjectDTO.Data = GetValueGeneric<T, ApiInfo>(apiInfo);
                        }
                        // The url test is an exact string match, so a path with a leading slash or
                        // a query string skips both branches.
                        if (url == "api/GetBackendVersion")
                        {
                            GetBackendVersion backendVersion = new GetBackendVersion
                            {
                                BackendVersion = eitaApiResult.Replace("\"", "")
                            };
                            restObjectDTO.Data = GetValueGeneric<T, GetBackendVersion>(backendVersion);
                        }

                    }
                    else
                    {
                        restObjectDTO.Data = JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
                    }
                }
                else if (response.StatusCode == HttpStatusCode.MethodNotAllowed)
                {
                    // A 405 body is parsed twice, into T and into RestObjectResult, so callers can
                    // read either shape; a body that is not valid JSON throws to the catch below.
                    var responseString = await response.Content.ReadAsStringAsync();
                    restObjectDTO.Data = JsonConvert.DeserializeObject<T>(responseString);
                    RestObjectResult restObjectResult = JsonConvert.DeserializeObject<RestObjectResult>(responseString);
                    restObjectDTO.RestObjectResult = restObjectResult;
                }
                else
                {
                    // Other statuses never read the body: ErrorMsg stays unset, and only a
                    // status-based title from Utils.GetHttpErrorMsgByStatus is recorded.
                    RestObjectResult restObjectResult = new()
                    {
                        //here not throw exception but show base error 
                        title = Utils.GetHttpErrorMsgByStatus(response.StatusCode),
                    };

                    restObjectDTO.RestObjectResult = restObjectResult;
                }
                restObjectDTO.HttpStatus = (int)response.StatusCode;
            }
        }
        catch (Exception ex)
        {
            // The value -1 lets callers tell a thrown exception from a real status; methods
            // without this line leave HttpStatus at its default in that case.
            restObjectDTO.HttpStatus = -1;
            restObjectDTO.ErrorMsg = ex.Message;
        }

        return restObjectDTO;
    }


    /// <summary>
    /// Based on Custom HttpCallOptions , addHeader or not
    /// Also Common method to call HR Api based on 
    /// endpoint, converted like "1111.api:8080/" from Server Reponse back( if you don't have specific API , must leaved to Empty
    /// and full url to end point like "secure/user/"
    /// Data to be as object
    /// TimeOut inside of your context because its pick HRApi also !
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="url"></param>
    /// <param name="data"></param>
    /// <param name="httpCallOptions"></param>
    /// <returns></returns>
    public async Task<PostResultWithData<T>> PostAsync<T>(string endPoint, string url, object data, HttpCallOptions httpCallOptions = HttpCallOptions.UnAuthorized)
    {
        // Uses the same header and status handling as the GetAsync overload with HttpCallOptions,
        // but for a JSON POST. A 200 fills Data, a 405 or 409 fills both Data and RestObjectResult
        // from one body, and other statuses get only a status-based title.
        DefaultRequestHeaders.Clear();
        DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue
        {
            NoCache = true
        };
        if (httpCallOptions == HttpCallOptions.Authorized)
            DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.tokenData.Token);

        var serializerSettings = new JsonSerializerSettings();

        // Having Default DateTime formatter.. It's like '2022-06-20T09:26:10.806Z'  "YoY-MoM-DTH:M:S.FFFZ"
        // but in Case you need to change this for some reason
        serializerSettings.DateFormatString = "yyyy-MM-ddTHH:mm:ss.fffZ";

        // Serialization happens before the try, so an object the serializer rejects raises to the
        // caller instead of setting HttpStatus to -1.
        StringContent hrAPIData = new StringContent(JsonConvert.SerializeObject(data, serializerSettings), Encoding.UTF8, "application/json");

        var restObjectDTO = new PostResultWithData<T>();
        try
        {
            // BuildUrl adds the '/' only when endPoint lacks one.
            var urlAdress = BuildUrl(endPoint, url);
            using (HttpResponseMessage response = await PostAsync(urlAdress, hrAPIData))
            {
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    restObjectDTO.Data = JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
                }
                else if (response.StatusCode == HttpStatusCode.MethodNotAllowed || response.StatusCode == HttpStatusCode.Conflict)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    restObjectDTO.Data = JsonConvert.DeserializeObject<T>(content);
                    RestObjectResult restObjectResult = JsonConvert.DeserializeObject<RestObjectResult>(content);
                    restObjectDTO.RestObjectResult = restObjectResult;
                }
                else
                {
                    RestObjectResult restObjectResult = new()
                    {
                        //here not throw exception but show base error 
                        title = Utils.GetHttpErrorMsgByStatus(response.StatusCode),
                    };

                    restObjectDTO.RestObjectResult = restObjectResult;
                }
                restObjectDTO.HttpStatus = (int)response.StatusCode;
            }
        }
        catch (Exception ex)
        {
            restObjectDTO.HttpStatus = -1;
            restObjectDTO.ErrorMsg = ex.Message;
        }

        return restObjectDTO;
    }

    #endregion

    #region Internal Method
    /// <summary>
    /// Only in context of this class and its activate automatically HRAPI CallAllowed Query in the Backend !
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="url"></param>
    /// <param name="data"></param>
    /// <param name="httpCallOptions"></param>
    /// <returns></returns>
    public async Task<PostResultWithData<T>> GetAsync<T>(string endPoint, string url)
    {
        // A call that passes only endPoint and url binds to this overload, not to the one with a
        // defaulted HttpCallOptions, because C# prefers the candidate that needs no default
        // arguments; this overload always sends the bearer token. A 200 fills Data; any other
        // status stores the body in ErrorMsg and tries it as ApiErrors. The inner GetAsync(string)
        // is the inherited HttpClient method.
        DefaultRequestHeaders.Clear();
        DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue
        {
            NoCache = true
        };
        DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.tokenData.Token);
        var restObjectDTO = new PostResultWithData<T>();
        try
        {
            using (HttpResponseMessage response = await GetAsync(BuildUrl(endPoint, url)))
            {
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    restObjectDTO.Data = JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
                }
                else
                {
                    restObjectDTO.ErrorMsg = await response.Content.ReadAsStringAsync();
                    try
                    {
                        restObjectDTO.ApiErrors = JsonConvert.DeserializeObject<ApiErrors>(await response.Content.ReadAsStringAsync());
                    }//maybe someone else is saying something
                    catch (Exception e) { }
                }
                restObjectDTO.HttpStatus = (int)response.StatusCode;
            }
        }
        catch (Exception ex)
        {
            restObjectDTO.ErrorMsg = ex.Message;
        }

        return restObjectDTO;
    }

    /// <summary>
    /// With three arguments this overload wins over the HttpCallOptions one for the same reason. It
    /// sends no Authorization header at all, since headers are cleared and none is added.
    /// Everything, including serialization and header clearing, sits inside the try, so any failure
    /// ends up in ErrorMsg.
    /// </summary>
    public async Task<PostResultWithData<T>> PostAsync<T>(string endPoint, string url, object data)
    {
        var restObjectDTO = new PostResultWithData<T>();
        try
        {
            DefaultRequestHeaders.Clear();

            var serializerSettings = new JsonSerializerSettings();

            // Having Default DateTime formatter.. It's like '2022-06-20T09:26:10.806Z'  "YoY-MoM-DTH:M:S.FFFZ"
            // but in Case you need to change this for some reason
            serializerSettings.DateFormatString = "yyyy-MM-ddTHH:mm:ss.fffZ";


            StringContent postData = new StringContent(JsonConvert.SerializeObject(data, serializerSettings), Encoding.UTF8, "application/json");

            var urlAdress = BuildUrl(endPoint, url);
            using (HttpResponseMessage response = await PostAsync(urlAdress, postData))
            {
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    restObjectDTO.Data = JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
                }
                else
                {
                    restObjectDTO.ErrorMsg = await response.Content.ReadAsStringAsync();
                    // A 403 whose body contains "web app is stopped", in any letter case, is
                    // treated as the service being down rather than as a refusal.
                    if (response.StatusCode == HttpStatusCode.Forbidden 
                        && !string.IsNullOrEmpty(restObjectDTO.ErrorMsg) 
                        && restObjectDTO.ErrorMsg.ToLower().Contains("web app is stopped"))
                    {
                        // Overwriting the response's status makes HttpStatus below record 503: a
                        // 403 with the body "Web App is stopped" reaches callers as 503, while
                        // ErrorMsg keeps the original text.
                        response.StatusCode = HttpStatusCode.ServiceUnavailable;
                    }
                    try
                    {
                        restObjectDTO.ApiErrors = JsonConvert.DeserializeObject<ApiErrors>(await response.Content.ReadAsStringAsync());
                    }//maybe someone else is saying something
                    catch (Exception e) { }
                }
                restObjectDTO.HttpStatus = (int)response.StatusCode;
            }
        }
        catch (Exception ex)
        {
            restObjectDTO.ErrorMsg = ex.Message;
        }

        return restObjectDTO;
    }
    #endregion

    /// <summary>
    /// With Header (JwtAutomaticLogin , and another future use)
    /// </summary>
    /// <param name="setVersionHRAPI"></param>
    public void AddHRAPIVersionHeader(string setVersionHRAPI)
    {
        // Null is sent as an empty value. Add appends, so two calls without a clear in between
        // give the header two values, and the next request method here clears it again before
        // sending.
        DefaultRequestHeaders.Add("api-version", setVersionHRAPI ?? "");
    }

    /// <summary>
    /// SecurityProtocol is a static ServicePointManager setting, so every RestClient construction
    /// sets TLS 1.2 and 1.3 for the whole process, not only for this client.
    /// </summary>
    private void InitializeTlsProtocol()
    {
        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;
    }

    /// <summary>
    /// Little helper to build url
    /// </summary>
    /// <param name="endPoint"></param>
    /// <param name="url"></param>
    /// <returns></returns>
    private string BuildUrl(string endPoint, string url)
    {
        // Adds a slash only when endPoint does not already end with one: "base/" + "items/list"
        // and "base" + "items/list" both give "base/items/list". endPoint[^1] throws on a null or
        // empty endPoint; every caller invokes this inside its try, so that failure surfaces as
        // ErrorMsg.
        return endPoint[^1] == '/' ? endPoint + url : endPoint + '/' + url;
    }
}
