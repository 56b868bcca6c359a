/*
 * Implements the shared file-access interface on Android over three locations: the image cache
 * directory from ImageManager, the sync-record cache directory from FileManager, and the
 * ApplicationData folder for small text files. Image and sync-record paths are built by plain
 * string concatenation of directory and file name, so those directory values must end with a path
 * separator. Failure handling differs by method. Cache writes and reads log through
 * LocalErrorLogManager and return an empty string, GetFileBytes returns null, WriteDataFile
 * returns false, and the remaining methods let exceptions reach the caller.
 */
using DralaTec.Common;
using DralaTec.Interfaces;
using System;
using System.IO;

[assembly: Xamarin.Forms.Dependency(typeof(DralaTec.Droid.Implementations.AndroidFileManager))]

namespace DralaTec.Droid.Implementations
{
    public class AndroidFileManager : IFileManager
    {
        public bool CheckIfFileExistInImageCache(string fileName)
        {
            string fileToSave = ImageManager.AppImageDirectory + fileName;

            return System.IO.File.Exists(fileToSave);
        }

        /// <summary>
        /// Empties both the image cache and the sync-record cache but keeps the two directories
        /// themselves. A directory that does not exist is skipped.
        /// </summary>
        public void ClearSpecialFolderPersonal()
        {
            DirectoryInfo aBaseDir = new DirectoryInfo(ImageManager.AppImageDirectory);
            if (aBaseDir.Exists)
            {
                // first delete the files
                foreach (FileInfo aFile in aBaseDir.GetFiles())
                {
                    aFile.Delete();
                }

                // second recursively delete the sub-directories
                foreach (DirectoryInfo aSubDir in aBaseDir.GetDirectories())
                {
                    aSubDir.Delete(true);
                }
            }

            DirectoryInfo aCacheDir = new DirectoryInfo(FileManager.CacheDirectory);
            if (aCacheDir.Exists)
            {
                // first delete the files
                foreach (FileInfo aFile in aCacheDir.GetFiles())
                {
                    aFile.Delete();
                }

                // second recursively delete the sub-directories
                foreach (DirectoryInfo aSubDir in aCacheDir.GetDirectories())
                {
                    aSubDir.Delete(true);
                }
            }
        }

        /// <summary>
        /// Hands the URL to MainActivity.Main, which performs the download.
        /// </summary>
        public void DownloadUpdate(string url)
        {
            MainActivity.Main.DownloadUpdate(url);
        }

        public bool FileExistsInApplicationData(string filename)
        {
            // Get storage location for private content (accessible by this application alone)
            string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            var filepath = Path.Combine(path, filename);

            return System.IO.File.Exists(filepath);
        }

        public string GetAppImageCacheDirectory()
        {
            return ImageManager.AppImageDirectory;
        }

        /// <summary>
        /// Returns only the first line of the file, or an empty string when the file is absent.
        /// </summary>
        public string GetDataFromFile(string filename)
        {
            // Get storage location for private content (accessible by this application alone)
            string data = "";
            string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            var filepath = Path.Combine(path, filename);
            if (File.Exists(filepath))
            {
                using (var streamReader = new StreamReader(filepath))
                {
                    data = streamReader.ReadLine();
                    streamReader.Close();
                }
            }

            return data;
        }

        /// <summary>
        /// Any read error is printed to the console and yields null, so callers must check for null
        /// as well as for an empty array.
        /// </summary>
        public byte[] GetFileBytes(string filepath)
        {
            byte[] fileBytes = null;
            try
            {
                fileBytes = System.IO.File.ReadAllBytes(filepath);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }

            return fileBytes;
        }

        /// <summary>
        /// Overwrites the file with data plus a line terminator. GetDataFromFile gets the same text
        /// back only while data contains no line break: writing "a\nb" reads back as "a".
        /// </summary>
        public bool WriteDataFile(string data, string filename)
        {
            // Get storage location for private content (accessible by this application alone)
            string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            var filepath = Path.Combine(path, filename);

            Directory.CreateDirectory(path);
            try
            {
                using (var streamWriter = new StreamWriter(filepath, false))
                {
                    streamWriter.WriteLine(data);
                    streamWriter.Flush();
                    streamWriter.Close();
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// With overwrite false, an existing file is kept and its path returned without writing.
        /// With overwrite true, it is deleted and written again. Success returns the full path and
        /// failure returns an empty string.
        /// </summary>
        public string WriteImagesBytesToCache(string fileName, byte[] fileBytes, bool overwrite)
        {
            string fileToSave = ImageManager.AppImageDirectory + fileName;

            if (overwrite)
            {
                // This delete runs before the try block, so an error here reaches the caller
                // instead of being logged.
                if (System.IO.File.Exists(fileToSave))
                    System.IO.File.Delete(fileToSave);
            }
            else
            {
                if (System.IO.File.Exists(fileToSave))
                    return fileToSave; // File already exist
            }

            try
            {
                if (!Directory.Exists(ImageManager.AppImageDirectory))
                    Directory.CreateDirectory(ImageManager.AppImageDirectory);
                File.WriteAllBytes(fileToSave, fileBytes);
                return fileToSave;
            }
            catch (Exception ex)
            {
                LocalErrorLogManager.Instance.LogException(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Always replaces any existing record file. It returns the full path, or an empty string
        /// if writing fails.
        /// </summary>
        public string WriteSyncRecordToCache(string fileName, string content)
        {
            string fileToSave = FileManager.CacheDirectory + fileName;
            if (System.IO.File.Exists(fileToSave))
                System.IO.File.Delete(fileToSave);

            try
            {
                if (!Directory.Exists(FileManager.CacheDirectory))
                    Directory.CreateDirectory(FileManager.CacheDirectory);
                File.WriteAllText(fileToSave, content);
                return fileToSave;
            }
            catch (Exception ex)
            {
                LocalErrorLogManager.Instance.LogException(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// A missing file and a read failure both yield an empty string, so callers cannot tell
        /// either one from an empty record.
        /// </summary>
        public string ReadSyncRecordFromCache(string fileName)
        {
            string fileToRead = FileManager.CacheDirectory + fileName;
            if (!System.IO.File.Exists(fileToRead))
                return "";

            try
            {
                return File.ReadAllText(fileToRead);
            }
            catch (Exception ex)
            {
                LocalErrorLogManager.Instance.LogException(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Does nothing when the file is missing. Delete errors are logged, not thrown.
        /// </summary>
        public void DeleteSyncRecordFromCache(string fileName)
        {
            string fileToDelete = FileManager.CacheDirectory + fileName;
            if (!System.IO.File.Exists(fileToDelete))
                return;

            try
            {
                File.Delete(fileToDelete);
            }
            catch (Exception ex)
            {
                LocalErrorLogManager.Instance.LogException(ex);
            }
        }

        public string GetPathToDownloadFolders(string filename)
        {
            // If the public Downloads directory is null, the ?. passes null on, and Path.Combine
            // then throws ArgumentNullException.
            return System.IO.Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads)?.ToString(), filename);
        }
    }
}
