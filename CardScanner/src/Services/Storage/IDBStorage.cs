/*
 * Three storage contracts: a store with generic methods for any type, and a per-type IDBStore with
 * CRUD, table and bulk-delete members. The third extends IDBStore to query check-in/out logs by
 * id_ergani, emp_vat, action and CFR.
 */
using CardScanner.Models.LocalStorage;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CardScanner.Services.Storage
{
    public interface IDBStorage
    {
        Task<bool> DeleteItemAsync<T>(T NewItem) where T : new();
        Task CreateTableAsync<T>() where T : new();

        Task<List<T>> GetAllItemsAsync<T>() where T : new();
        Task<bool> AddItemAsync<T>(T NewItem) where T : new();

        Task<bool> UpdateItemAsync<T>(T NewItem) where T : new();

        Task<bool> DeleteAllRows(string tableName);

        /// <summary>
        /// Resets the settings data but keeps the selected language.
        /// </summary>
        Task<bool> ResetSettingsDataExceptSelectedLanguage();
    }

    public interface IDBStoreCheckInsOut<T> : IDBStore<T>
    {
        Task<List<CheckInOutLog>> GetInOuts(string id_ergani, string emp_vat, EmployeeAction employeeAction, int? CFR);
    }

    public interface IDBStore<T>
    {
        Task<bool> CreateTableAsync();
        Task<bool> AddItemAsync(T item);
        Task<bool> UpdateItemAsync(T item);
        /// <summary>
        /// Delete and get go by integer id, while add and update take the whole item.
        /// </summary>
        Task<bool> DeleteItemAsync(int id);
        Task<T> GetItemAsync(int id);
        Task<IEnumerable<T>> GetItemsAsync(bool forceRefresh = false);

        Task<bool> DropTableAsync();
        Task<bool> DeleteAllRecordsAsync();

    }
}
