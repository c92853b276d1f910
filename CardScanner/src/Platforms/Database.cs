/*
 * Opens an async SQLite connection to a database file in the app data folder. The file is created
 * if it is absent.
 */
using CardScanner.Services;
using SQLite;
using System;

namespace CardScanner.Platforms;

public class Database : IDatabase
{
    public SQLiteAsyncConnection GetConnection()
    {
        var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CardScanner.db3");

        // With storeDateTimeAsTicks false, DateTime values are stored as text rather than as tick
        // counts.
        var connectionParams = new SQLiteConnectionString(path, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache, storeDateTimeAsTicks: false);

        return new SQLiteAsyncConnection(connectionParams);
    }
}
