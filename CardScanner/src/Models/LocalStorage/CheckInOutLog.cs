/*
 * Stores one check-in or check-out attempt as a row of the CheckInOutLog SQLite table, and derives
 * display text and colours from it. The stored fields hold company and employee data, the action,
 * the status, the time and the result. The get-only properties have no setter, so sqlite-net does
 * not store them. They are computed on each read, so they follow the current AppResources culture
 * and take colours from the app's colour dictionary.
 */
using SQLite;
using HRMobileAPIs.DTO.HRAPI;
using CardScanner.Resources.Languages;
using CardScanner.Utilities;
using CardScanner.Extensions;

namespace CardScanner.Models.LocalStorage
{
    [Table("CheckInOutLog")]
    public class CheckInOutLog
    {
        /// <summary>
        /// sqlite-net assigns this key on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string CmpVat { get; set; }
        public string ID_Ergani { get; set; }
        public string EmpVat { get; set; }
        public string EmpName { get; set; }
        public EmployeeAction InOut { get; set; }
        public CheckInStatus checkInStatus { get; set; }
        public DateTime CreationDate { get; set; }
        public string ResultMessage { get; set; }
        /// <summary>
        /// A value here makes WasPending true and supplies the time shown in WasPendingText.
        /// </summary>
        public DateTime? WasPendingBecameSuccessDate { get; set; }

        public string EmpVatFullText => AppResources.VAT + ": " + EmpVat;
        public string EmployeeActionFullText
        {
            get
            {
                // Only Arrival shows the attendance label; every other action shows the checkout
                // label.
                if (InOut.Equals(EmployeeAction.Arrival))
                {
                    return AppResources.Attendance;
                }
                else
                {
                    return AppResources.Checkout;
                }
            }

        }
        public bool WasPending => WasPendingBecameSuccessDate.HasValue;
        /// <summary>
        /// With no date, the text ends in the message followed by a single space.
        /// </summary>
        public string WasPendingText => AppResources.PendingStatementSent + " " + WasPendingBecameSuccessDate?.ToString(@"dd/MM HH:mm");

        public string CheckInOutStatus
        {
            get
            {
                switch (checkInStatus)
                {
                    case CheckInStatus.Success:
                        return AppResources.Successful;
                    case CheckInStatus.Failure:
                        return AppResources.Failure;
                    case CheckInStatus.Pending:
                        return AppResources.ItIsPending;
                    case CheckInStatus.NeedsConfirmation:
                        return checkInStatus == CheckInStatus.Success ? AppResources.Successful : AppResources.Failure;
                    default:
                        // A status outside the listed cases gives an empty label.
                        return string.Empty;
                }

            }
        }
        public Color CheckInOutStatusColor
        {
            get
            {
                switch (checkInStatus)
                {
                    case CheckInStatus.Success:
                        return Utils.GetColorFromColorsDictionary("SuccessColor");
                    case CheckInStatus.Failure:
                        return Utils.GetColorFromColorsDictionary("ErrorColor");
                    case CheckInStatus.Pending:
                        return Utils.GetColorFromColorsDictionary("WarningColor");
                    case CheckInStatus.NeedsConfirmation:
                        if (checkInStatus == CheckInStatus.Success)
                            return Utils.GetColorFromColorsDictionary("SuccessColor");
                        else
                            return Utils.GetColorFromColorsDictionary("ErrorColor");
                    default:
                        // An unlisted status gives no colour, so the binding gets null.
                        return null;
                }
            }
        }

        /// <summary>
        /// In custom formats, / and : are replaced by the current culture's date and time
        /// separators. With those separators, a row created 5 March at 14:07 shows 05/03 here,
        /// 14:07 below, and 05/03 14:07 in WasPendingText.
        /// </summary>
        public string CreationDateAsString => CreationDate.ToString("dd/MM");
        public string CreationTimeAsString => CreationDate.ToString("HH:mm");

        public string empId { get; set; }
        public string nm { get; set; }
        public string ln { get; set; }
        public int? CFR { get; set; }
        public string CMPID { get; set; }
    }
}
