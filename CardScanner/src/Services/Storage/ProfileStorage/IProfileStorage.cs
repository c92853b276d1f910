/*
 * Profile storage over IDBStore, adding an update of the app profile and a fetch of one Profile.
 */
using CardScanner.Models.LocalStorage;
using CardScanner.Services.Storage;
using System.Threading.Tasks;

namespace CardScanner.Services.Storage.ProfileStorage
{
    public interface IProfileStorage<T> : IDBStore<T>
    {
        Task<bool> UpdateNewAppProfile(Profile profile);
        Task<Profile> GetProfileAsync();
    }
}
