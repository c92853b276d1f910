/*
 * JSON shapes for the SmartErgani service: an error body, company data with its branches, a
 * check-in card and a check-in response. Each property maps to an explicit camel-case key except
 * Branch.Name and Card.CFR, which keep their property names.
 */
using HRMobileAPIs.Commons;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace HRMobileAPIs.DTO.SmartErgani
{
    /// <summary>
    /// Error body with type, title, status, detail and instance plus three extra string slots;
    /// Status is 0 when absent.
    /// </summary>
    public class ApiErrors
    {
        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "status")]
        public int Status { get; set; }

        [JsonProperty(PropertyName = "detail")]
        public string Detail { get; set; }

        [JsonProperty(PropertyName = "instance")]
        public string Instance { get; set; }

        [JsonProperty(PropertyName = "additionalProp1")]
        public string AdditionalProp1 { get; set; }

        [JsonProperty(PropertyName = "additionalProp2")]
        public string AdditionalProp2 { get; set; }

        [JsonProperty(PropertyName = "additionalProp3")]
        public string AdditionalProp3 { get; set; }
    }

    /// <summary>
    /// Branch meets IPopupSelectorItem through Name, which has no JsonProperty and is not filled
    /// from branchName, so it must be set separately when a Name is needed.
    /// </summary>
    public class Branch : IPopupSelectorItem
    {
        /// <summary>
        /// Uses Latin AA here, unlike the Greek-alpha branchΑΑ property of GetCompanyDataResponse.
        /// </summary>
        [JsonProperty(PropertyName = "branchAA")]
        public string BranchAA { get; set; }

        [JsonProperty(PropertyName = "branchName")]
        public string BranchName { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Combines an employee's name, surname and AFM with a company id, branch number, io value,
    /// timestamp and optional CFR.
    /// </summary>
    public class Card
    {
        [JsonProperty(PropertyName = "eNm")]
        public string ENm { get; set; }

        [JsonProperty(PropertyName = "eLn")]
        public string ELn { get; set; }

        [JsonProperty(PropertyName = "eAFM")]
        public string EAFM { get; set; }

        [JsonProperty(PropertyName = "cId")]
        public string CId { get; set; }

        [JsonProperty(PropertyName = "bAA")]
        public string BAA { get; set; }

        [JsonProperty(PropertyName = "io")]
        public int Io { get; set; }

        /// <summary>
        /// Dt is not nullable, so an absent dt key leaves it at DateTime.MinValue.
        /// </summary>
        [JsonProperty(PropertyName = "dt")]
        public System.DateTime Dt { get; set; }
        /// <summary>
        /// With no JsonProperty the key stays CFR, and an unset value serializes as null.
        /// </summary>
        public int? CFR { get; set; }
    }

    public class CheckInResponseSmart
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }
    }

    /// <summary>
    /// Branches is null, not an empty list, when the branches key is absent.
    /// </summary>
    public class GetCompanySmart
    {
        [JsonProperty(PropertyName = "companyID")]
        public string CompanyID { get; set; }

        [JsonProperty(PropertyName = "erganiID")]
        public string ErganiID { get; set; }

        [JsonProperty(PropertyName = "companyAFM")]
        public string CompanyAFM { get; set; }

        [JsonProperty(PropertyName = "companyName")]
        public string CompanyName { get; set; }

        [JsonProperty(PropertyName = "branches")]
        public List<Branch> Branches { get; set; }
    }
}
