/*
 * Result of a check-in/out call. It holds a success flag, name, time and message under their own
 * property names, plus an alert level, alert code and company and employee ids mapped to lowercase
 * JSON keys.
 */
using Newtonsoft.Json;
using System;

namespace HRMobileAPIs.DTO.HRAPI
{
    public class CheckInOutResponse
    {
        public CheckInOutResponse()
        {
        }
        public bool success { get; set; }
        public string name { get; set; }
        public DateTime dt { get; set; }
        public string message { get; set; }

        /// <summary>
        /// AlertLevel is nullable, so when the key is absent it stays null rather than becoming 0.
        /// </summary>
        [JsonProperty(PropertyName = "alertlevel")]
        public int? AlertLevel { get; set; }

        [JsonProperty(PropertyName = "alertcode")]
        public string AlertCode { get; set; }

        [JsonProperty(PropertyName = "cmpid")]
        public string CMPID { get; set; }

        [JsonProperty(PropertyName = "empid")]
        public string EMPID { get; set; }
    }
}
