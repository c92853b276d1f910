/*
 * Generic database helpers for any entity type with a parameterless constructor, all working on
 * the connection supplied by ILocalDatabaseService. Add, update, clear-table and settings-reset
 * catch errors and report them as false. Delete, create-table and read-all let exceptions reach
 * the caller. Two methods issue raw SQL: one empties a table named by the caller, the other writes
 * fixed defaults into SettingsData.
 */
using CardScanner.Services.Storage.Factory;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CardScanner.Services.Storage;

public class DBStorage : IDBStorage
{
    private readonly ILocalDatabaseService _localDatabaseService;

    public DBStorage(ILocalDatabaseService localDatabaseService)
    {
        _localDatabaseService = localDatabaseService;

    }

    public async Task<bool> DeleteItemAsync<T>(T NewItem) where T : new()
    {
        // There is no try block, so a failed delete throws instead of returning false.
        var db =await _localDatabaseService.GetDb();
        await db.DeleteAsync(NewItem);
        return true;
    }

    /// <summary>
    /// The connection is shared by every caller, so it stays open after the table is created.
    /// </summary>
    public async Task CreateTableAsync<T>() where T : new()
    {
        var db = await _localDatabaseService.GetDb();
        await db.CreateTableAsync<T>();
    }

    public async Task<List<T>> GetAllItemsAsync<T>() where T : new()
    {
        var db = await _localDatabaseService.GetDb();
        // Every row of T's table is returned as a list; an empty table gives an empty list.
        return await db.Table<T>().ToListAsync();
    }

    /// <summary>
    /// Returns false when the insert fails and the exception is swallowed.
    /// </summary>
    public async Task<bool> AddItemAsync<T>(T NewItem) where T : new()
    {
        try
        {

            var db = await _localDatabaseService.GetDb();
            await db.InsertAsync(NewItem);
        }
        catch (Exception ex)
        {
            return false;
        }
        return await Task.FromResult(true);
    }

    public async Task<bool> UpdateItemAsync<T>(T NewItem) where T : new()
    {
        try
        {

            var db = await _localDatabaseService.GetDb();
            // Like AddItemAsync, any exception during the update is turned into false.
            await db.UpdateAsync(NewItem);
        }
        catch (Exception ex) { return false; }
        return await Task.FromResult(true);
    }

    public async Task<bool> DeleteAllRows(string tableName)
    {
        try
        {
            var db = await _localDatabaseService.GetDb();
            // The name is quoted as an SQL identifier, with each embedded double quote doubled, so
            // my"tbl becomes "my""tbl". Every row is removed but the table itself remains.
            await db.ExecuteAsync($"DELETE FROM \"{tableName.Replace("\"", "\"\"")}\"");
        }
        catch { return false; }
        return true;
    }

    public async Task<bool> ResetSettingsDataExceptSelectedLanguage()
    {
        try
        {
            var db = await _localDatabaseService.GetDb();
            // The statement has no WHERE clause, so every SettingsData row gets these values;
            // columns not listed, including the selected language, keep their current contents.
            var updateQuery = "UPDATE SettingsData SET " +
                                "AlwaysOnDisplay = 1, " +
                                "MustShowIntermediateConfirmationPage = 0, " +
                                "IsBackCameraEnabledFirst = 1, " +
                                "IsWarningSoundEnabled = 0, " +
                                "IsQuickModeEnabled = 0, " +
                                "Device3ModeType = 0, " +
                                "CameraViewType = 0";

            await db.ExecuteAsync(updateQuery);

            return true;
        }
        catch (Exception)
        {

            return false;
        }
    }

}
