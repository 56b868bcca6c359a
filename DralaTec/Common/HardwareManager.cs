/*
 * Caches the platform IHardwareManager, resolved from DependencyService on first access.
 */
using DralaTec.Interfaces;
using Xamarin.Forms;

namespace DralaTec.Common
{
    public class HardwareManager
    {
        private static IHardwareManager _instance;
        public static IHardwareManager Instance => _instance ?? (_instance = DependencyService.Get<IHardwareManager>());
    }
}
