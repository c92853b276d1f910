/*
 * Maps a company record from one of two API response types into a row stored in SQLite, keeping
 * the ids, tax number, name and a single branch.
 */
using SQLite;
using HRMobileAPIs.DTO.HRAPI;
using HRMobileAPIs.DTO.SmartErgani;
using System.Linq;

namespace CardScanner.Models.LocalStorage
{
    [Table("CompanyView")]
    public class CompanyView
    {
        /// <summary>
        /// sqlite-net needs a parameterless constructor to build the rows it reads back.
        /// </summary>
        public CompanyView()
        {
        }


        /// <summary>
        /// Any other response type, or null, leaves every property at its default.
        /// </summary>
        public CompanyView(object response)
        {
            if (response is GetCompanyDataResponse)
            {
                var kronosResults = response as GetCompanyDataResponse;

                // A company id that is not an integer, such as "A12", becomes 0.
                CompanyID = int.TryParse(kronosResults.companyID, out var companyIDValue) ? companyIDValue : 0;
                ErganiID = kronosResults.erganiID;
                CompanyAFM = kronosResults.companyAFM;
                CompanyName = kronosResults.companyName;
                // Null or empty branch values become "", so this path never stores null in the
                // branch fields.
                BranchΑΑ = string.IsNullOrEmpty(kronosResults.branchΑΑ) || kronosResults.branchΑΑ == null ? "" : kronosResults.branchΑΑ;
                BranchName = string.IsNullOrEmpty(kronosResults.branchName) || kronosResults.branchName == null ? "" : kronosResults.branchName;
            }
            else if (response is GetCompanySmart)
            {
                var esmartResults = response as GetCompanySmart;

                CompanyID = int.TryParse(esmartResults.CompanyID, out var companyIDValue) ? companyIDValue : 0;
                ErganiID = esmartResults.ErganiID;
                CompanyAFM = esmartResults.CompanyAFM;
                CompanyName = esmartResults.CompanyName;

                // Only the first branch is used. With no branches, both branch fields stay null,
                // unlike the other response type.
                var firstBranch = esmartResults.Branches.FirstOrDefault();
                if (firstBranch != null)
                {
                    BranchName = firstBranch.BranchName;
                    BranchΑΑ = firstBranch.BranchAA;
                }
            }
        }


        [PrimaryKey, AutoIncrement]
        public int CompanyID { get; set; }
        public string ErganiID { get; set; }
        public string CompanyAFM { get; set; }
        public string CompanyName { get; set; }
        public string BranchΑΑ { get; set; }
        public string BranchName { get; set; }

    }
}
