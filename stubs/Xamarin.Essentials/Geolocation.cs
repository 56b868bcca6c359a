// Stands in for Xamarin.Essentials' Geolocation on Android: the device's position. The position is
// the environment variable DRALATEC_LOCATION as "LATITUDE,LONGITUDE"; unset or empty, the device's
// location is turned off. Only what the app calls is here.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Geolocation
    {
        /// <summary>The device's position now; throws FeatureNotEnabledException while location is off.</summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
        {
            cancelToken.ThrowIfCancellationRequested();
            var position = Environment.GetEnvironmentVariable("DRALATEC_LOCATION");
            if (string.IsNullOrWhiteSpace(position))
                throw new FeatureNotEnabledException("Location services are not enabled on device.");
            var parts = position.Split(',');
            return Task.FromResult(new Location(double.Parse(parts[0], CultureInfo.InvariantCulture),
                                                double.Parse(parts[1], CultureInfo.InvariantCulture)));
        }
    }

    public class GeolocationRequest
    {
        public GeolocationAccuracy DesiredAccuracy { get; set; }

        public TimeSpan Timeout { get; set; }
    }

    public enum GeolocationAccuracy
    {
        High
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException(string message) : base(message) { }
    }

    public class PermissionException : UnauthorizedAccessException
    {
    }
}
