using DralaTec.Interfaces;
using Xamarin.Forms;

namespace DralaTec.Common
{
    /// <summary>
    /// Cached INetworkManager resolved from DependencyService on first access.
    /// </summary>
    public class NetworkManager
    {
        private static INetworkManager _instance;
        public static INetworkManager Instance
        {
            get
            {
                return _instance ?? (_instance = DependencyService.Get<INetworkManager>());
            }
        }
    }
}
