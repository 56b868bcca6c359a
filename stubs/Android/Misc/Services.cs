// Stands in for Android.Net (ConnectivityManager on the machine's real network state, Uri),
// Android.Locations (LocationManager: this machine has no GPS or network location, so no fix
// comes), Android.Telephony (no SIM: null ids), Android.Provider.Settings and Android.Runtime.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Android.Content;

namespace Android.Net
{
    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1,
        Ethernet = 9
    }

    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo(ConnectivityType type, bool connected)
        {
            Type = type;
            IsConnected = connected;
        }

        public ConnectivityType Type { get; }

        public bool IsConnected { get; }
    }

    /// <summary>Reports the machine's network: the first interface that is up and not loopback.</summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        internal static readonly ConnectivityManager Instance = new ConnectivityManager();

        ConnectivityManager()
        {
        }

        /// <summary>The network in use, or null when the machine has none.</summary>
        public NetworkInfo ActiveNetworkInfo
        {
            get
            {
                var candidates = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback
                        && n.NetworkInterfaceType != NetworkInterfaceType.Tunnel
                        && n.OperationalStatus == OperationalStatus.Up
                        && n.GetIPProperties().UnicastAddresses.Any(a => !IsLinkLocal(a.Address)))
                    .OrderByDescending(n => n.GetIPProperties().GatewayAddresses.Count > 0)
                    .ToList();
                var active = candidates.FirstOrDefault();
                if (active == null)
                    return null;
                return new NetworkInfo(TypeOf(active.NetworkInterfaceType), true);
            }
        }

        static bool IsLinkLocal(System.Net.IPAddress address) =>
            address.AddressFamily == AddressFamily.InterNetworkV6 ? address.IsIPv6LinkLocal : address.ToString().StartsWith("169.254.");

        static ConnectivityType TypeOf(NetworkInterfaceType type)
        {
            switch (type)
            {
                case NetworkInterfaceType.Wireless80211:
                    return ConnectivityType.Wifi;
                case NetworkInterfaceType.Ppp:
                case NetworkInterfaceType.Wwanpp:
                case NetworkInterfaceType.Wwanpp2:
                    return ConnectivityType.Mobile;
                default:
                    return ConnectivityType.Ethernet;
            }
        }
    }

    public abstract class Uri : Java.Lang.Object
    {
        public static Uri Parse(string uriString) => new StringUri(uriString);

        sealed class StringUri : Uri
        {
            readonly string text;

            public StringUri(string text)
            {
                this.text = text ?? throw new ArgumentNullException(nameof(text));
            }

            public override string ToString() => text;
        }
    }
}

namespace Android.Locations
{
    public enum Availability
    {
        OutOfService = 0,
        TemporarilyUnavailable = 1,
        Available = 2
    }

    public class Location : Java.Lang.Object
    {
        public string Provider { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public interface ILocationListener
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, Availability status, Android.OS.Bundle extras);
    }

    /// <summary>
    /// Keeps the listeners. Both providers are off on this machine: a listener hears that at once,
    /// on the main thread, and never gets a fix.
    /// </summary>
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";

        internal static readonly LocationManager Instance = new LocationManager();

        LocationManager()
        {
        }

        public void RequestLocationUpdates(string provider, long minTimeMs, float minDistanceM, ILocationListener listener)
        {
            if (listener == null) throw new ArgumentNullException(nameof(listener));
            var looper = Android.OS.Looper.MainLooper;
            if (looper != null)
                new Android.OS.Handler(looper).Post(() => listener.OnProviderDisabled(provider));
        }

        public void RemoveUpdates(ILocationListener listener)
        {
        }
    }
}

namespace Android.Telephony
{
    /// <summary>There is no phone or SIM in this machine: its ids are null.</summary>
    public class TelephonyManager : Java.Lang.Object
    {
        internal static readonly TelephonyManager Instance = new TelephonyManager();

        TelephonyManager()
        {
        }

        public string DeviceId => null;

        public string SimSerialNumber => null;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>
            /// android_id: 16 hex digits, fixed for this machine and user. Other settings are not
            /// kept here and read as null.
            /// </summary>
            public static string GetString(ContentResolver resolver, string name)
            {
                return name == AndroidId ? androidId.Value : null;
            }

            static readonly Lazy<string> androidId = new Lazy<string>(() =>
            {
                var seed = System.Environment.MachineName + "/" + System.Environment.UserName;
                try { seed = System.IO.File.ReadAllText("/etc/machine-id").Trim() + "/" + System.Environment.UserName; }
                catch (Exception) { }
                using (var sha = SHA256.Create())
                {
                    var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(seed));
                    return BitConverter.ToString(hash, 0, 8).Replace("-", "").ToLowerInvariant();
                }
            });
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        /// <summary>
        /// On Android this copies the app's final resource ids into its libraries' Resource
        /// classes; no library here has resources, so there is nothing to copy.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
