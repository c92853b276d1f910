/*
 * Keeps an optional client logo as client_logo.png under Utils.FileLogoPath and decides which
 * image to show. Saving writes decoded base64 bytes, or removes the file when given an empty
 * string. Loading returns the stored file's path when it exists and otherwise the default logo
 * name. Exceptions in save and delete are caught and dropped.
 */
using CardScanner.Utilities;

namespace CardScanner.Services.Functional
{
    public class LogoService : ILogoService
    {
        string _clientLogo = "client_logo.png";
        string _calneniaHRDefaultLogo = $"by_calnenia_hr.png";

        public LogoService() { }

        public void SaveLogoToDevice(string logoAsString)
        {
            try
            {
                var pathToSave = Utils.FileLogoPath;

                // The folder is created before either branch, so the write below has a directory
                // to land in.
                if (!Directory.Exists(pathToSave))
                {
                    Directory.CreateDirectory(pathToSave);
                }
                // An empty string means no client logo: the stored file is removed, and later
                // loads fall back to the default logo.
                if (logoAsString == "")
                {
                    //Delete logo if exists
                    if (File.Exists(Utils.FileLogoPath + "/" + _clientLogo))
                    {
                        File.Delete(Utils.FileLogoPath + "/" + _clientLogo);
                    }
                }
                else
                {
                    var destination = Path.Combine(pathToSave, _clientLogo);

                    // Text that is not valid base64 throws FormatException here, before the write,
                    // so any previously stored logo is left in place.
                    var logoAsBytes = Convert.FromBase64String(logoAsString);
                    // WriteAllBytes replaces an existing client logo with the new bytes.
                    File.WriteAllBytes(destination, logoAsBytes);
                }
            }
            catch (Exception ex)
            {
            }
        }
        public void DeleteLogoFromDevice()
        {
            try
            {
                var folderPath = Utils.FileLogoPath;
                if (Directory.Exists(folderPath))
                {
                    if (File.Exists(Utils.FileLogoPath + "/" + _clientLogo))
                    {
                        File.Delete(Utils.FileLogoPath + "/" + _clientLogo);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        public string LoadLogoFromDevice()
        {
            if (File.Exists(Utils.FileLogoPath + "/" + _clientLogo))
            {
                return Utils.FileLogoPath + "/" + _clientLogo;
            }
            else
            {
                // The fallback is a bare file name rather than a path under FileLogoPath, so
                // callers receive two different kinds of value.
                return _calneniaHRDefaultLogo;
            }
        }
    }
}
