/*
 * Maps the lookup response; each result contributes only its version and trackId, stored as AppId.
 */
namespace HRMobileLib.Models;
using Newtonsoft.Json;

public class AppStoreData
{
    [JsonProperty("resultCount")]
    public int ResultCount { get; set; }

    [JsonProperty("results")]
    public Result[] Results { get; set; }
}

public class Result
{
    [JsonProperty("version")]
    public string Version { get; set; }

    [JsonProperty("trackId")]
    public long AppId { get; set; }
}
