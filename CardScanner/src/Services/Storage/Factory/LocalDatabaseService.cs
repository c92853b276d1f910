using CardScanner.Models.LocalStorage;
using CardScanner.Utilities;

using SQLite;

namespace CardScanner.Services.Storage.Factory;

public class LocalDatabaseService : ILocalDatabaseService
{
    #region Local Storage

    private string dbPath;
    private SQLiteAsyncConnection connection;

    public const int LAST_DATABASE_VERSION = 1;

    public LocalDatabaseService()
    {
        dbPath = Utils.GetDBPath();
    }

    public Task<SQLiteAsyncConnection> GetDb()
    {
        if (connection == null)
        {
            // Created only on the first call and cached. The flags open the file read-write,
            // create it if absent and use shared cache. The final false makes sqlite-net store
            // DateTime values as text rather than ticks.
            connection = new SQLiteAsyncConnection(dbPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache, false);
        }
        return Task.FromResult(connection);
    }
    #endregion

    #region Database Methods

    /// <summary>
    /// Any failure during setup is logged and swallowed, so callers continue even if tables or
    /// upgrades were not applied.
    /// </summary>
    public async Task InitDb()
    {
        try
        {
            if (connection == null)
            {
                connection = await GetDb();
            }
            // Tracing is switched on but routed to an empty callback, so traced statements are
            // discarded.
            connection.Tracer = q => { };

            connection.Trace = true;

            await CreateTables();

            int numberOfTables = await GetNumberOfTables();
            // The count includes the tables just created, so on a working database it is above
            // zero and the upgrade check runs.
            if (numberOfTables > 0)
            {
                await UpgradeDatabaseIfNecessary();
            }
        }
        catch (Exception e)
        {
            Serilog.Log.Error(e, $"CardScanner - InitDb Message: {e.Message} -Inner Exception: {e.InnerException} - Stack Trace: {e.StackTrace}");
        }
    }

    private async Task CreateTables()
    {
        await connection.ExecuteAsync("PRAGMA foreign_keys = ON");
        // In sqlite-net, CreateTableAsync creates a missing table and adds missing mapped columns
        // to an existing one.
        await connection.CreateTableAsync<CheckInOutLog>();

        // CompanyView
        await connection.CreateTableAsync<CompanyView>();

        await connection.CreateTableAsync<Profile>();
        await connection.CreateTableAsync<TokenData>();
        await connection.CreateTableAsync<ServerData>();
        await connection.CreateTableAsync<SubscriptionData>();
        await connection.CreateTableAsync<SettingsData>();
        await connection.CreateTableAsync<ApplicationPin>();
    }

    #region CRUD

    public async Task<IEnumerable<T>> GetItems<T>() where T : new()
    {
        await InitDb();
        return await connection.Table<T>().ToListAsync();
    }

    public async Task<IEnumerable<T>> GetItemsWithQuery<T>(string query) where T : new()
    {
        await InitDb();
        return await connection.QueryAsync<T>(query);
    }

    public async Task<int> CountItemsWithQuery(string query)
    {
        await InitDb();
        return await connection.ExecuteScalarAsync<int>(query);
    }

    public async Task<bool> ExecuteQuery(string query)
    {
        await InitDb();
        // True when the statement changed at least one row; statements that change none, such as
        // schema statements, give false.
        return await connection.ExecuteAsync(query) > 0;
    }
    #endregion

    #endregion

    #region Data Updater
    private async Task<int> GetNumberOfTables()
    {
        return await connection.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM sqlite_master AS TABLES WHERE TYPE = 'table'");
    }

    private async void SetDatabaseToVersion(int version)
    {
        await connection.ExecuteAsync($"PRAGMA user_version = {version}");
    }

    private async Task<int> GetDatabaseVersion()
    {
        return await connection.ExecuteScalarAsync<int>("PRAGMA user_version");
    }


    private async Task<bool> CheckIfColumnExistsAsync(string tableName, string columnName)
    {
        List<SQLiteConnection.ColumnInfo> columns = await connection.GetTableInfoAsync(tableName);
        // Column names are compared with ordinal, case-sensitive Equals; a table with no columns
        // reported gives false.
        return columns != null && columns.Count > 0 && columns.Any(x => x.Name.Equals(columnName));
    }

    private async Task UpgradeDatabaseIfNecessary()
    {
        int currentDbVersion = 0;
        Task.Run(async () => currentDbVersion = await GetDatabaseVersion()).Wait();

        // The stored version is offset by 2 to pick a case. A user_version of 0 gives case 2,
        // which runs the column upgrade and jumps via goto to case 3, where version 1 is written.
        // A user_version of 1 gives case 3 and only rewrites the version. Any value outside -1..2
        // reaches default and throws, which InitDb logs and swallows.
        switch (currentDbVersion + 2)
        {
            case 1:
            case 2:  // If database is in the original form (i.e. user_version = 0), add new columns

                try
                {
                    Task.Run(async () => await UpgradeFrom1To2Async()).Wait();
                    // Give time for the update to take effect
                    await Task.Delay(500);
                }
                catch (Exception ex)
                {
                }

                goto case 3;
            default:
                throw new Exception("something went really wrong");
            case 3:  // database version is up to date
            case 4:
                SetDatabaseToVersion(LAST_DATABASE_VERSION);
                break;
        }
    }


    private void UpgradeFrom2To3()
    {
    }

    #region Update 1 To 2Async

    private async Task AddNewColumn(string tableName, string columnName, string dataType)
    {
        // Names and type are placed into the SQL text as given. SQLite accepts any declared type
        // name and derives the column's affinity from it, so names such as bool or Language are
        // kept as declared.
        await connection.ExecuteAsync($@"ALTER TABLE {tableName} ADD COLUMN {columnName} {dataType};");
    }

    /// <summary>
    /// Updates the database from version 1 to version 2: Adds in new columns
    /// </summary>
    private async Task UpgradeFrom1To2Async()
    {
        // Each column is added only if missing, so a partly applied earlier run can be repeated
        // without a duplicate-column error.
        if (await CheckIfColumnExistsAsync("CheckInOutLog", "WasPendingBecameSuccessDate") == false)
        {
            await AddNewColumn("CheckInOutLog", "WasPendingBecameSuccessDate", "DateTime");
        }
        if (await CheckIfColumnExistsAsync("CheckInOutLog", "WasPending") == false)
        {
            await AddNewColumn("CheckInOutLog", "WasPending", "bool");
        }
        if (await CheckIfColumnExistsAsync("CheckInOutLog", "WasPendingText") == false)
        {
            await AddNewColumn("CheckInOutLog", "WasPendingText", "string");
        }
        if (await CheckIfColumnExistsAsync("Profile", "EndPointKronos") == false)
        {
            await AddNewColumn("Profile", "EndPointKronos", "string");
        }
        if (await CheckIfColumnExistsAsync("Profile", "ESmartHeaderName") == false)
        {
            await AddNewColumn("Profile", "ESmartHeaderName", "string");
        }
        if (await CheckIfColumnExistsAsync("Profile", "Email") == false)
        {
            await AddNewColumn("Profile", "Email", "string");
        }
        if (await CheckIfColumnExistsAsync("Profile", "HashCode") == false)
        {
            await AddNewColumn("Profile", "HashCode", "string");
        }
        if (await CheckIfColumnExistsAsync("SettingsData", "SelectedLanguage") == false)
        {
            await AddNewColumn("SettingsData", "SelectedLanguage", "Language");
        }
    }

    #endregion
    #endregion
}
