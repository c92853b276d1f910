/*
 * Local SQLite access: get and initialize the async connection, and run raw queries. Queries can
 * return typed rows, a row count or a success flag, and every item of a type can be listed.
 */
using SQLite;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CardScanner.Services.Storage.Factory
{
    public interface ILocalDatabaseService
    {

        Task<SQLiteAsyncConnection> GetDb();

        Task InitDb();

        Task<IEnumerable<T>> GetItemsWithQuery<T>(string query) where T : new();

        Task<IEnumerable<T>> GetItems<T>() where T : new();

        Task<bool> ExecuteQuery(string query);

        Task<int> CountItemsWithQuery(string query);
    }
}
