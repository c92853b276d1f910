/*
 * Stores CompanyView rows through the shared SQLite connection that ILocalDatabaseService hands
 * out on every call. Each mutating method returns true once the library call completes, so
 * failures reach callers as exceptions rather than as false. Reads load the whole table and filter
 * in memory. SaveCompany removes the first stored company before inserting the new one, then
 * mirrors it into App.CompanyView; GetUniqueCompany reads the first row back.
 */
using CardScanner.Models.LocalStorage;
using CardScanner.Services.Storage.Factory;

namespace CardScanner.Services.Storage.CompanyViewStorage;

public class CompanyViewStorage : ICompanyViewStorage<CompanyView>
{
    private readonly ILocalDatabaseService _localDatabaseService;

    public CompanyViewStorage(ILocalDatabaseService localDatabaseService)
    {
        _localDatabaseService = localDatabaseService;
    }

    public async Task<bool> CreateTableAsync()
    {
        var connection = await _localDatabaseService.GetDb();
        await connection.CreateTableAsync<CompanyView>();

        return await Task.FromResult(true);
    }

    public async Task<bool> AddItemAsync(CompanyView companyView)
    {
        // GetDb never returns null, so this check always passes.
        if (await _localDatabaseService.GetDb() != null)
        {
            // The insert runs on a pool thread and is blocked on with Wait, so this method
            // finishes only after the row is written, and an insert error arrives wrapped in an
            // AggregateException.
            Task.Run(async () =>
                await (await _localDatabaseService.GetDb()).InsertAsync(companyView)).Wait();
        }
        return await Task.FromResult(true);
    }

    public async Task<bool> UpdateItemAsync(CompanyView companyView)
    {
        var connection = await _localDatabaseService.GetDb();
        await connection.UpdateAsync(companyView);

        return await Task.FromResult(true);
    }

    public async Task<bool> DeleteItemAsync(int id)
    {
        var companyView = await GetItemAsync(id);

        var connection = await _localDatabaseService.GetDb();
        await connection.DeleteAsync(companyView);

        return await Task.FromResult(true);
    }

    public async Task<CompanyView?> GetItemAsync(int id)
    {
        var connection = await _localDatabaseService.GetDb();
        // The whole table is read and filtered in memory; an id with no matching CompanyID yields
        // null.
        var items = await connection.Table<CompanyView>().ToListAsync();

        return items.FirstOrDefault(s => s.CompanyID == id);
    }

    public async Task<IEnumerable<CompanyView>?> GetItemsAsync(bool forceRefresh = false)
    {
        var connection = await _localDatabaseService.GetDb();
        // forceRefresh is not read; every call queries the table afresh.
        var items = await connection.Table<CompanyView>().ToListAsync();

        return await Task.FromResult(items);
    }

    public async Task<bool> DropTableAsync()
    {
        var connection = await _localDatabaseService.GetDb();
        await connection.DropTableAsync<CompanyView>();
        return await Task.FromResult(true);
    }

    public async Task<CompanyView?> GetUniqueCompany()
    {
        var storedCompanies = new List<CompanyView>();
        // Blocks on the read through a pool thread; the result is the first row in table order, or
        // null for an empty table.
        Task.Run(async () =>
        {
            storedCompanies = (await GetItemsAsync()).ToList();
        }).Wait();
        return await Task.FromResult(storedCompanies.FirstOrDefault());
    }

    public async Task<bool> DeleteAllRecordsAsync()
    {
        var connection = await _localDatabaseService.GetDb();
        await connection.DeleteAllAsync<CompanyView>();
        return await Task.FromResult(true);
    }

    public async Task SaveCompany(CompanyView company)
    {
        try
        {
            // Works through App.dbStoreCompanyView rather than this instance, and removes only the
            // first stored company, so any further rows stay in the table.
            var companiesStored = await App.dbStoreCompanyView.GetItemsAsync();
            if (companiesStored != null)
            {
                var storedCompany = companiesStored.FirstOrDefault();
                if (storedCompany != null)
                {
                    await App.dbStoreCompanyView.DeleteItemAsync(storedCompany.CompanyID);
                }
            }
            // If the delete succeeded but the insert throws, no company remains stored while
            // App.CompanyView keeps its old value, and the error goes on to the caller.
            await App.dbStoreCompanyView.AddItemAsync(company);
            App.CompanyView = company;
        }
        catch (Exception)
        {
            throw;
        }
    }
}
