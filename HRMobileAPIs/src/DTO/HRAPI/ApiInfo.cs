using Newtonsoft.Json;
using System;

namespace HRMobileAPIs.DTO.HRAPI
{
    /// <summary>
    /// Deriving from Object explicitly changes nothing; every class already does.
    /// </summary>
    public class ApiInfo : Object
    {
        [JsonProperty(PropertyName = "apiVersion")]
        public string ApiVersion { get; set; }
    }
}
