/*
 * Holds labels for where a position came from and the shape of a position callback. Also hands out
 * the platform IGPSManager, resolved once through DependencyService and cached.
 */
using DralaTec.Interfaces;
using Xamarin.Forms;

namespace DralaTec.Common
{
    public class GPSManager
    {
        public const string SOURCE_GPS = "GPS";
        public const string SOURCE_NETWORK = "NETWORK";
        public const string SOURCE_UNKNOWN = "UNKNOWN";
        public delegate void Callback(string source, double latitude, double longitude);
        private static IGPSManager _instance;
        public static IGPSManager Instance
        {
            get
            {

                return _instance??(_instance = DependencyService.Get<IGPSManager>());
            }
        }
    }
}
