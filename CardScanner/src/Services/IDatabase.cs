/*
 * Returns a SQLite-net asynchronous connection, itself obtained synchronously.
 */
using SQLite;

namespace CardScanner.Services
{

    public interface IDatabase
    {
        SQLiteAsyncConnection GetConnection();

    }
}
