/*
 * PIN storage over the generic IDBStore, adding an insert-or-update and a fetch that returns one
 * ApplicationPin.
 */
using CardScanner.Models.LocalStorage;
using CardScanner.Services.Storage;
using System.Threading.Tasks;

namespace CardScanner.Services.Storage.ApplicationPinStorage
{
    public interface IApplicationPinStorage<T> : IDBStore<T>
    {
        Task<bool> InsertOrUpdatePinCodeAsync(ApplicationPin applicationPin);
        Task<ApplicationPin> GetPinCodeAsync();
    }
}
