/*
 * Queries the app version, package name and server URL, and reads or writes the stored master data
 * sync time.
 */
namespace DralaTec.Interfaces
{
    public interface IApplicationCommon
    {
        string GetCurrentAppVersion();

        string GetCurrentAppVersionNumber();

        string GetCurrentAppPackageName();

        string GetMasterDataSyncTime();

        string GetServerURL();

        bool SetMasterDataSyncTime(string dataTimes);
    }
}
