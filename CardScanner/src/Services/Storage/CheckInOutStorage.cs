/*
 * Stores, reads and deletes CheckInOutLog rows in the local database, fetching the connection from
 * ILocalDatabaseService on every call. The single-row lookup and GetInOuts load the whole table
 * and filter it in memory. The write methods return true once the database call completes; any
 * error comes back as an exception, not as false.
 */
using CardScanner.Models.LocalStorage;
using CardScanner.Services.Storage.Factory;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CardScanner.Services.Storage;

public class CheckInOutStorage : IDBStoreCheckInsOut<CheckInOutLog>
{
    private readonly ILocalDatabaseService _localDatabaseService;

    public CheckInOutStorage(ILocalDatabaseService localDatabaseService)
    {
        _localDatabaseService = localDatabaseService;
    }

    public async Task<bool> CreateTableAsync()
    {
        var db = await _localDatabaseService.GetDb();
        await db.CreateTableAsync<CheckInOutLog>();
        // The result is always true; a failed create reaches the caller as an exception.
        return await Task.FromResult(true);
    }

    public async Task<bool> AddItemAsync(CheckInOutLog checkInOutLogs)
    {
        var db = await _localDatabaseService.GetDb();
        await db.InsertAsync(checkInOutLogs);
        return await Task.FromResult(true);
    }

    public async Task<bool> UpdateItemAsync(CheckInOutLog checkInOutLogs)
    {
        var db = await _localDatabaseService.GetDb();
        await db.UpdateAsync(checkInOutLogs);
        return await Task.FromResult(true);
    }

    public async Task<bool> DeleteItemAsync(int id)
    {
        // The row is looked up by Id first, so the delete receives the stored object; when no row
        // has that Id, the value passed on is null.
        var checkInOutLogs = await GetItemAsync(id);
        var db = await _localDatabaseService.GetDb();
        await db.DeleteAsync(checkInOutLogs);
        return await Task.FromResult(true);
    }

    public async Task<CheckInOutLog> GetItemAsync(int id)
    {
        var db = await _localDatabaseService.GetDb();
        // The whole table is read, then the first row whose Id equals id is returned, or null when
        // none matches.
        var rows = await db.Table<CheckInOutLog>().ToListAsync();
        return await Task.FromResult(rows.FirstOrDefault(s => s.Id == id));
    }

    public async Task<IEnumerable<CheckInOutLog>> GetItemsAsync(bool forceRefresh = false)
    {
        var db = await _localDatabaseService.GetDb();
        return await Task.FromResult(await db.Table<CheckInOutLog>().ToListAsync());
    }

    public async Task<bool> DropTableAsync()
    {
        var db = await _localDatabaseService.GetDb();
        await db.DropTableAsync<CheckInOutLog>();
        return await Task.FromResult(true);
    }

    public async Task<bool> DeleteAllRecordsAsync()
    {
        var db = await _localDatabaseService.GetDb();
        await db.DeleteAllAsync<CheckInOutLog>();
        return await Task.FromResult(true);
    }

    public async Task<List<CheckInOutLog>> GetInOuts(string id_ergani, string emp_vat, EmployeeAction employeeAction, int? CFR)
    {
        var db = await _localDatabaseService.GetDb();
        var rows = await db.Table<CheckInOutLog>().ToListAsync();

        // An empty table returns the empty list unchanged. Otherwise a row is kept only when all
        // four values match; CFR uses nullable equality, so a null CFR matches only rows whose CFR
        // is also null.
        if (rows != null && rows.Any())
            rows = rows.Where(t => t.ID_Ergani == id_ergani && t.EmpVat == emp_vat && t.InOut == employeeAction && t.CFR == CFR).ToList();

        return rows;
    }
}
