/*
 * Carries the result of a check-in or check-out between pages: the API post result, the action,
 * the employee and the status fields.
 */
using System.Net;
using HRMobileAPIs.DTO;
using HRMobileAPIs.DTO.HRAPI;
using HRMobileAPIs.Entities;
using CardScanner.Extensions;

namespace CardScanner.Models.Navigation
{
    public class NavDataObject
    {
        public PostResultWithData<CheckInOutResponse> PostResult { get; set; }
        public EmployeeAction EmployeeAction { get; set; }
        public bool Success { get; set; }

        public string EmployeeFullNameFromQrCode { get; set; }
        public Employee Employee { get; set; }
        public DateTime DeviceTimestampCheck { get; set; }
        public string ErrorMessage { get; set; }
        public CheckInStatus checkInStatus { get; set; }
        public NavDataModes NavDataModes { get; set; }

        public Employee GetEmployeeDataAfterConfirmedWarning()
        {
            if (this != null && Employee != null && PostResult != null)
            {
                // Acts only on an HTTP 409 whose detail equals the Warning level in the numeric
                // form that EnumToString gives.
                if (PostResult.RestObjectResult != null && PostResult.HttpStatus == (int)HttpStatusCode.Conflict && PostResult.RestObjectResult.detail == AlertLevels.Warning.EnumToString())
                {
                    var ciosplit = PostResult.RestObjectResult.instance.Split(';');

                    // For an instance of "x;17;42", the company id becomes "17" and the employee
                    // id "42". Fewer than three parts leave the employee unchanged.
                    if (ciosplit != null && ciosplit.Length > 2)
                    {
                        Employee.CMPID = ciosplit[1];
                        Employee.EMPID = ciosplit[2];
                    }
                }

                // Returns the same Employee object, updated in place, so every other holder of it
                // sees the new ids.
                return Employee;
            }

            return null;
        }
    }
}
