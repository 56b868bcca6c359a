/*
 * Resolves the platform IDataSyncService through the Xamarin.Forms DependencyService on first
 * access, then returns that cached instance.
 */
using DralaTec.Interfaces;
using Xamarin.Forms;

namespace DralaTec.Common
{
    public class DataSyncService
    {
        private static IDataSyncService _instance;
        public static IDataSyncService Instance
        {
            get
            {
                return _instance??(_instance = DependencyService.Get<IDataSyncService>());
            }
        }
    }
}
