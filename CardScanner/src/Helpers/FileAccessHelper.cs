/*
 * Resolves a file name to a path inside the app's private data directory.
 */
using Microsoft.Maui.Storage;

namespace CardScanner.Helpers
{
    public class FileAccessHelper
    {
        public static string GetLocalFilePath(string filename)
        {
            return Path.Combine(FileSystem.AppDataDirectory, filename);
        }
    }
}
