/*
 * Saves pictures and text under the app's documents folder and lists the files in a directory.
 * Both picture methods return without writing when the target file already exists. Otherwise they
 * read the whole input stream into memory, dispose it, then write the bytes to a new file. The
 * first overload writes into Pictures/location, while the second creates that folder but writes
 * into the folderName it is given.
 */
using Android.Content;
using CardScanner.Services;

namespace CardScanner.Platforms;

public class FileService : IFileService
{
    public void SavePicture(string fileName, System.IO.Stream data, string location)
    {
        string folder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

        folder = Path.Combine(folder, "Pictures", location);
        // CreateDirectory also creates missing parents and does nothing when the folder already
        // exists.
        Directory.CreateDirectory(folder);

        if (folder != string.Empty && !Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }

        string pictureFilePath = Path.Combine(folder, fileName);

        if (File.Exists(pictureFilePath))
        {
            return;
        }

        // Sizing the buffer from data.Length requires a stream that reports its length.
        var bytesData = new byte[data.Length];

        using (var fs = new FileStream(pictureFilePath, FileMode.OpenOrCreate))
        {
            using (data)
            {
                // Reads until the buffer is full, since a single Read may return fewer bytes than
                // requested.
                data.ReadExactly(bytesData, 0, (int)data.Length);
            }

            fs.Write(bytesData, 0, bytesData.Length);
        }
    }

    public void SavePicture(string folderName, string fileName, Stream data, string location)
    {
        Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Pictures", location));

        if (folderName != string.Empty && !Directory.Exists(folderName))
        {
            Directory.CreateDirectory(folderName);
        }

        // folderName is used as given, so a relative name resolves against the current directory,
        // not the Pictures folder.
        string pictureFilePath = Path.Combine(folderName, fileName);

        if (File.Exists(pictureFilePath))
        {
            return;
        }

        var bytesData = new byte[data.Length];

        using (var fs = new FileStream(pictureFilePath, FileMode.OpenOrCreate))
        {
            using (data)
            {
                data.ReadExactly(bytesData, 0, (int)data.Length);
            }

            fs.Write(bytesData, 0, bytesData.Length);
        }
    }

    public string GetLocalFilePath(string filename)
    {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), filename);
    }

    public void SaveText(string filename, string text)
    {
        // CreateText overwrites any existing file at this path.
        using var writer = File.CreateText(GetLocalFilePath(filename));
        writer.Write(text);
    }

    public List<string> GetFiles(string directoryPath)
    {
        // Returns only the files directly in the directory, excluding subfolders.
        var paths = Directory.GetFiles(directoryPath);
        var temp = new List<string>();
        foreach (var item in paths)
        {
            temp.Add(item);
        }

        return temp;
    }
}
