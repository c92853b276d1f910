/*
 * Stores a pin code with its status through App.applicationPinStorage and reports success as a
 * bool. The ApplicationPin gets an id only when storedApplicationPinId has a value; otherwise its
 * id keeps its default. Any exception from building or storing it yields false rather than
 * propagating.
 */
using CardScanner.Models.LocalStorage;

namespace CardScanner.Services.PinManagement;

public class ApplicationPinService : IApplicationPinService
{
    public async Task<bool> InsertOrUpdatePinCode(string newPinCodeToInsertOrUpdate, PinCodeStatus pinCodeStatus, int? storedApplicationPinId)
    {
        try
        {
            var newApplicationPin = new ApplicationPin
            {
                PinCode = newPinCodeToInsertOrUpdate,
                PinCodeStatus = pinCodeStatus
            };
            if (storedApplicationPinId != null) //this time for update
                newApplicationPin.ApplicationPinId = storedApplicationPinId.Value;

            await App.applicationPinStorage.InsertOrUpdatePinCodeAsync(newApplicationPin);

            return await Task.FromResult(true);
        }
        catch
        {
            return await Task.FromResult(false);
        }
    }
}
