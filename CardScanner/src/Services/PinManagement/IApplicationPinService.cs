/*
 * Inserts or updates the application PIN with a status. The stored PIN id is nullable, and the
 * call returns a bool.
 */
using CardScanner.Models.LocalStorage;
using System.Threading.Tasks;

namespace CardScanner.Services.PinManagement
{
    public interface IApplicationPinService
    {
        Task<bool> InsertOrUpdatePinCode(string newPinCodeToInsertOrUpdate, PinCodeStatus pinCodeStatus, int? storedApplicationPinId);
    }
}
