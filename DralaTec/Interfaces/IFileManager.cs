/*
 * File access contract for image cache reads and writes, app data files, and sync records cached
 * by file name. It also covers update downloads, download folder paths and clearing the personal
 * special folder.
 */
namespace DralaTec.Interfaces
{
    public interface IFileManager
    {
        byte[] GetFileBytes(string filepath);

        string GetAppImageCacheDirectory();

        bool CheckIfFileExistInImageCache(string fileName);

        string WriteImagesBytesToCache(string fileName, byte[] fileBytes, bool overwrite);

        void ClearSpecialFolderPersonal();

        bool FileExistsInApplicationData(string filename);

        string GetDataFromFile(string filename);

        bool WriteDataFile(string data, string filename);

        void DownloadUpdate(string url);

        string WriteSyncRecordToCache(string fileName, string content);

        string ReadSyncRecordFromCache(string fileName);

        void DeleteSyncRecordFromCache(string fileName);

        string GetPathToDownloadFolders(string filename);
    }
}
