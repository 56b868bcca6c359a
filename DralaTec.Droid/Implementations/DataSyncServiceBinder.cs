/*
 * Binder returned by AndroidDataSyncService.OnBind, giving a bound client a direct reference to
 * the service instance through GetDataSyncService.
 */
using Android.OS;

namespace DralaTec.Droid.Implementations
{
    public class DataSyncServiceBinder : Binder
    {
        AndroidDataSyncService service;

        public DataSyncServiceBinder(AndroidDataSyncService service)
        {
            this.service = service;
        }

        public AndroidDataSyncService GetDataSyncService()
        {
            return service;
        }
    }
}
