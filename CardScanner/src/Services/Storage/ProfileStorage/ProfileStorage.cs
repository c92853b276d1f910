/*
 * Keeps the app's Profile in the shared local SQLite connection, treating the first stored row as
 * the current profile. UpdateNewAppProfile updates when a profile is already stored and otherwise
 * inserts. It then reloads the first stored row into App.profile. Lookup and delete by id throw
 * NotSupportedException, so callers read the profile through GetProfileAsync.
 */
using CardScanner.Models.LocalStorage;
using CardScanner.Services.Storage.Factory;
namespace CardScanner.Services.Storage.ProfileStorage;

public class ProfileStorage : IProfileStorage<Profile>
{
    private readonly ILocalDatabaseService _localDatabaseService;

    public ProfileStorage(ILocalDatabaseService localDatabaseService)
    {
        _localDatabaseService = localDatabaseService;
    }

    public async Task<bool> UpdateNewAppProfile(Profile profile)
    {
        if (profile != null)
        {
            Profile? storedProfile = null;
            // These steps run on pool threads and are blocked on with Wait, so each completes
            // before the next starts, and errors arrive wrapped in an AggregateException.
            Task.Run(async () => storedProfile = await GetProfileAsync()).Wait();
            if (storedProfile != null)
            {
                // sqlite-net updates the row whose primary key matches the passed profile, which
                // need not be the stored row just read.
                Task.Run(async () => await UpdateItemAsync(profile)).Wait();

            }
            else
            {
                await AddItemAsync(profile);
            }
            // App.profile gets the first row read back from the table, so it reflects what was
            // actually stored.
            Task.Run(async () => App.profile = await GetProfileAsync()).Wait();
            return await Task.FromResult(true);
        }
        // A null profile changes nothing and gives false; every other path gives true.
        return await Task.FromResult(false);
    }
#region IProfileStorage

    public async Task<bool> AddItemAsync(Profile profile)
    {
        var connection = await _localDatabaseService.GetDb();
        await connection.InsertAsync(profile);

        return await Task.FromResult(true);
    }

    public async Task<bool> CreateTableAsync()
    {
        var connection = await _localDatabaseService.GetDb();
        await connection.CreateTableAsync<Profile>();

        return await Task.FromResult(true);
    }

    public async Task<bool> DeleteAllRecordsAsync()
    {
        var connection = await _localDatabaseService.GetDb();
        await connection.DeleteAllAsync<Profile>();
        return await Task.FromResult(true);
    }

    public async Task<bool> DropTableAsync()
    {
        var connection = await _localDatabaseService.GetDb();
        await connection.DropTableAsync<Profile>();
        return await Task.FromResult(true);
    }

    public async Task<IEnumerable<Profile>> GetItemsAsync(bool forceRefresh = false)
    {
        var connection = await _localDatabaseService.GetDb();
        var items = await connection.Table<Profile>().ToListAsync();

        return await Task.FromResult(items);
    }

    public async Task<Profile?> GetProfileAsync()
    {
        var connection = await _localDatabaseService.GetDb();
        var items = await connection.Table<Profile>().ToListAsync();

        // The first row in table order, or null when the table is empty.
        if (items != null) return items.FirstOrDefault();
        return null;

    }

    public async Task<bool> UpdateItemAsync(Profile profile)
    {
        var connection = await _localDatabaseService.GetDb();
        await connection.UpdateAsync(profile);

        return await Task.FromResult(true);
    }
#endregion

#region UnsupportedItemCalls
    public Task<Profile> GetItemAsync(int id)
    {
        throw new NotSupportedException();
    }

    public Task<bool> DeleteItemAsync(int id)
    {
        throw new NotSupportedException();
    }
#endregion
}
