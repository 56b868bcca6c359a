/*
 * Lazily resolves one IApplicationCommon implementation through the Xamarin.Forms
 * DependencyService and keeps it for every later read of Instance.
 */
using DralaTec.Interfaces;
using Xamarin.Forms;

namespace DralaTec.Common
{
    public class ApplicationCommon
    {
        private static IApplicationCommon _instance;

        public static IApplicationCommon Instance
        {
            get { return _instance ?? (_instance = DependencyService.Get<IApplicationCommon>()); }
        }
    }
}
