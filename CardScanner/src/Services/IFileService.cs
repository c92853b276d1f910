/*
 * File operations: saving pictures from streams, saving text, resolving local file paths and
 * listing the files in a directory. One SavePicture overload adds a folder name.
 */
using System.Collections.Generic;
using System.IO;

namespace CardScanner.Services
{
    public interface IFileService
    {
        public void SavePicture(string fileName, Stream data, string location);
        public void SavePicture(string folderName, string fileName, Stream data, string location);
        public string GetLocalFilePath(string filename);
        public void SaveText(string filename, string text);

        public List<string> GetFiles(string directoryPath);
    }
}
