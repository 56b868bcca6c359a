/*
 * Passes Android LocationManager fixes to the shared GPSManager callback. RegisterGPSUpdate stores
 * the callback and subscribes this object to both the GPS and network providers. Each fix then
 * reaches OnLocationChanged, which labels it "GPS" or "NETWORK" and passes on latitude and
 * longitude. UnregisterGPSUpdate removes both subscriptions in one call because one listener
 * serves both.
 */
using Android.Locations;
using DralaTec.Common;
using DralaTec.Interfaces;
using System;

[assembly: Xamarin.Forms.Dependency(typeof(DralaTec.Droid.Implementations.AndroidGPS))]

namespace DralaTec.Droid.Implementations
{
    public class AndroidGPS : Java.Lang.Object, IGPSManager, ILocationListener
    {
        private LocationManager locationManager;
        private GPSManager.Callback callback;

        public AndroidGPS()
        {
            // MainActivity.Main must already be set when this object is constructed.
            locationManager = (LocationManager)MainActivity.Main.GetSystemService(Android.Content.Context.LocationService);
        }

        public void OnLocationChanged(Android.Locations.Location location)
        {
            // Any provider other than GPS, whatever its name, is reported as "NETWORK".
            if (location.Provider == LocationManager.GpsProvider)
            {
                callback("GPS", location.Latitude, location.Longitude);
            }
            else
            {
                callback("NETWORK", location.Latitude, location.Longitude);
            }
        }

        public void OnProviderDisabled(string provider)
        {
            Console.WriteLine("Disabled: " + provider);
        }

        public void OnProviderEnabled(string provider)
        {
            Console.WriteLine("Enabled: " + provider);
        }

        public void OnStatusChanged(string provider, [Android.Runtime.GeneratedEnum] Availability status, Android.OS.Bundle extras)
        {
            Console.WriteLine(provider);
        }

        public void RegisterGPSUpdate(GPSManager.Callback callback)
        {
            this.callback = callback;
            // Asks each provider for updates at least 1000 ms and 1 metre apart.
            locationManager.RequestLocationUpdates(LocationManager.GpsProvider, 1000, 1, this);
            locationManager.RequestLocationUpdates(LocationManager.NetworkProvider, 1000, 1, this);
        }

        public void UnregisterGPSUpdate()
        {
            locationManager.RemoveUpdates(this);
        }
    }
}
