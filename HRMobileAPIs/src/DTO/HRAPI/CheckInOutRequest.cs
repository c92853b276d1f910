/*
 * Builds a check-in/out request from an Employee by copying its id, name, surname and afm,
 * stamping a time and attaching an optional CFR value. The two constructors differ only in where
 * the timestamp comes from: one reads the current local time, the other takes a date from the
 * caller. Company and employee identifiers that are null or empty both end up as null, so the
 * request never holds an empty string for them.
 */
using HRMobileAPIs.Entities;
using System;

namespace HRMobileAPIs.DTO.HRAPI
{
    public class CheckInOutRequest
    {
        /// <summary>
        /// employee must be non-null, because a null reference throws on the first field read.
        /// </summary>
        public CheckInOutRequest(Employee employee, int? CalledCFR)
        {
            id = employee.id;
            ln = employee.ln;
            nm = employee.nm;
            afm = employee.afm;
            // DateTime.Now gives local time with Kind Local, not UTC.
            dt = DateTime.Now;
            CFR = CalledCFR;
            // Null or empty both become null, so "" gives null and "12" stays "12". A
            // whitespace-only value such as " " is kept as it is.
            CMPID = (employee.CMPID != null && employee.CMPID.Length > 0) ? employee.CMPID : null;
            EMPID = (employee.EMPID != null && employee.EMPID.Length > 0) ? employee.EMPID : null;
        }

        /// <summary>
        /// Uses storedDate as dt without change and otherwise fills every field the same way as the
        /// first constructor.
        /// </summary>
        public CheckInOutRequest(Employee employee, DateTime storedDate, int? CalledCFR)
        {
            id = employee.id;
            ln = employee.ln;
            nm = employee.nm;
            afm = employee.afm;
            dt = storedDate;
            CFR = CalledCFR;
            CMPID = (employee.CMPID != null && employee.CMPID.Length > 0) ? employee.CMPID : null;
            EMPID = (employee.EMPID != null && employee.EMPID.Length > 0) ? employee.EMPID : null;
        }
        public string id { get; set; }
        public string nm { get; set; }
        public string ln { get; set; }
        public string afm { get; set; }
        public DateTime dt { get; set; }
        public int? CFR { get; set; }
        public string CMPID { get; set; }
        public string EMPID { get; set; }
    }
}
