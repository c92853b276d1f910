/*
 * Saves, loads and deletes a logo kept on the device as a string.
 */
namespace CardScanner.Services.Functional
{
    public interface ILogoService
    {
        void SaveLogoToDevice(string logoAsString);
        void DeleteLogoFromDevice();

        string LoadLogoFromDevice();
    }
}
