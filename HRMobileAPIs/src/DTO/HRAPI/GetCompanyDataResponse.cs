/*
 * Flat company record with the company identifiers and a single branch's number and name.
 */
namespace HRMobileAPIs.DTO.HRAPI
{
    public class GetCompanyDataResponse
    {
        public string companyID { get; set; }
        public string erganiID { get; set; }
        public string companyAFM { get; set; }
        public string companyName { get; set; }

        /// <summary>
        /// The AA here is two Greek capital alpha letters, so this name does not match the Latin
        /// branchAA.
        /// </summary>
        public string branchΑΑ { get; set; }

        public string branchName { get; set; }
    }
}
