/*
 * Records an employee arrival or leave at a date and returns a NavDataObject; CFR defaults to 0
 * but is nullable, so null can still be passed.
 */
using CardScanner.Models.Navigation;
using HRMobileAPIs.Entities;
using System;
using System.Threading.Tasks;

namespace CardScanner.Services.InOutService
{
    public interface ICheckInOutService
    {
        Task<NavDataObject> InOutService(Employee employee, EmployeeAction EmployeeAction, DateTime _date, bool isPending = false, int? CFR = 0);
    }
}
