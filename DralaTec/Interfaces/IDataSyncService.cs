/*
 * Contract to start and stop a data sync service and to run DoWork.
 */
namespace DralaTec.Interfaces
{
    public interface IDataSyncService
    {
        void StartDataSyncService();

        void StopDataSyncService();

        void DoWork();
    }
}
