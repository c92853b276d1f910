/*
 * Employee identity fields. CheckInOutRequest copies all six and turns an empty CMPID or EMPID
 * into null.
 */
namespace HRMobileAPIs.Entities
{
    public class Employee
    {
        public string id { get; set; }
        public string nm { get; set; }
        public string ln { get; set; }
        public string afm { get; set; }
        public string CMPID { get; set; }
        public string EMPID { get; set; }
    }
}
