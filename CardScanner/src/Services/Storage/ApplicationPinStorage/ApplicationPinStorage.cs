/*
 * Stores the application PIN as rows of one table in a local database, fetching the connection
 * from the injected service in each method. InsertOrUpdatePinCodeAsync reads the current row
 * through GetPinCodeAsync, then either updates or inserts, and finally reloads the row into
 * App.applicationPin. The reload keeps that shared copy equal to what was written. Other methods
 * create, clear, drop or list the table, while lookup and delete by id throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CardScanner.Models.LocalStorage;
using CardScanner.Services.Storage.Factory;

namespace CardScanner.Services.Storage.ApplicationPinStorage
{
    public class ApplicationPinStorage : IApplicationPinStorage<ApplicationPin>
    {
        readonly ILocalDatabaseService _localDatabaseService;

        public ApplicationPinStorage(ILocalDatabaseService localDatabaseService)
        {
            // No connection is kept here; each method awaits GetDb on this service again.
            _localDatabaseService = localDatabaseService;
        }

        /// <summary>
        /// Inserts and Update ApplicationPin Code.
        /// </summary>
        /// <returns> true </returns>
        public async Task<bool> InsertOrUpdatePinCodeAsync(ApplicationPin applicationPin)
        {
            
            // A null argument returns false and touches neither the database nor
            // App.applicationPin.
            if (applicationPin != null)
            {
                ApplicationPin storedApplicationPin = null;

                // The lookup is waited on before branching, so an existing row is updated and an
                // empty table gets an insert.
                Task.Run(async () => { storedApplicationPin = await GetPinCodeAsync(); }).Wait();
                if (storedApplicationPin != null)
                {
                    Task.Run(async () => { await UpdateItemAsync(applicationPin); }).Wait();
                }
                else
                {
                    await AddItemAsync(applicationPin);
                }
                // The PIN is read back after the write, so App.applicationPin holds the stored row
                // rather than the argument object.
                Task.Run(async () => { App.applicationPin = await GetPinCodeAsync(); }).Wait();

                return await Task.FromResult(true);
            }
            return await Task.FromResult(false);
        }

        /// <summary>
        /// Gets ApplicationPin Code.
        /// </summary>
        /// <returns> The ApplicationPin </returns>
        public async Task<ApplicationPin> GetPinCodeAsync()
        {
            // Only the first row counts; with no rows FirstOrDefault gives null, which callers
            // treat as "no PIN yet".
            var dbPin = (await (await _localDatabaseService.GetDb()).Table<ApplicationPin>().ToListAsync()).FirstOrDefault();
            if(dbPin != null)
            {
                return dbPin;
            }

            return null;
        }

        /// <summary>
        /// Add item.
        /// </summary>
        /// <returns> true </returns>
        public async Task<bool> AddItemAsync(ApplicationPin applicationPin)
        {
            var db = await _localDatabaseService.GetDb();
            await db.InsertAsync(applicationPin);
            return await Task.FromResult(true);

        }

        /// <summary>
        /// Creates Table on DB.
        /// </summary>
        /// <returns> true </returns>
        public async Task<bool> CreateTableAsync()
        {
            var db = await _localDatabaseService.GetDb();
            await db.CreateTableAsync<ApplicationPin>();
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Deletes all records.
        /// </summary>
        /// <returns> true </returns>
        public async Task<bool> DeleteAllRecordsAsync()
        {
            var db = await _localDatabaseService.GetDb();
            // This empties the table but keeps it, so GetPinCodeAsync then returns null and the
            // next InsertOrUpdatePinCodeAsync inserts.
            await db.DeleteAllAsync<ApplicationPin>();
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Drops DB table.
        /// </summary>
        /// <returns> true </returns>
        public async Task<bool> DropTableAsync()
        {
            var db = await _localDatabaseService.GetDb();
            // This removes the table itself, unlike DeleteAllRecordsAsync, which only removes its
            // rows.
            await db.DropTableAsync<ApplicationPin>();
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Get list of ApplicationPin items.
        /// </summary>
        /// <returns> ApplicationPin </returns>
        public async Task<IEnumerable<ApplicationPin>> GetItemsAsync(bool forceRefresh = false)
        {
            var db = await _localDatabaseService.GetDb();
            return await Task.FromResult(await db.Table<ApplicationPin>().ToListAsync());
        }

        /// <summary>
        /// Update item.
        /// </summary>
        /// <returns> true </returns>
        public async Task<bool> UpdateItemAsync(ApplicationPin applicationPin)
        {
            var db = await _localDatabaseService.GetDb();
            await db.UpdateAsync(applicationPin);
            return await Task.FromResult(true);
        }


        /// <summary>
        /// Callers must use GetPinCodeAsync instead, since lookup by id always throws.
        /// </summary>
        public Task<ApplicationPin> GetItemAsync(int id)
        {
            throw new NotSupportedException();
        }


        /// <summary>
        /// Removing the PIN goes through DeleteAllRecordsAsync, because deletion by id always
        /// throws.
        /// </summary>
        public Task<bool> DeleteItemAsync(int id)
        {
            throw new NotSupportedException();
        }
    }
}
