// Stand-in for the phone's System.Device.Location: coordinates with great-circle distances, and the
// location service (the GPS). The GPS reports the position the phone host lays in the app's store
// (the host's "position" command), or none.
using Microsoft.Phone;

namespace System.Device.Location
{
    public enum GeoPositionPermission
    {
        Unknown,
        Granted,
        Denied
    }

    public class GeoCoordinate
    {
        /// <summary>The earth's mean radius in metres.</summary>
        const double EarthRadius = 6371008.8;

        public static readonly GeoCoordinate Unknown = new GeoCoordinate();

        public GeoCoordinate()
        {
            Latitude = double.NaN;
            Longitude = double.NaN;
        }

        public GeoCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public bool IsUnknown => double.IsNaN(Latitude) || double.IsNaN(Longitude);

        /// <summary>The great-circle distance in metres (haversine formula).</summary>
        public double GetDistanceTo(GeoCoordinate other)
        {
            if (IsUnknown || other.IsUnknown)
                throw new ArgumentException("The latitude or longitude is not a number.");
            double lat1 = Latitude * Math.PI / 180, lat2 = other.Latitude * Math.PI / 180;
            double dLat = lat2 - lat1, dLon = (other.Longitude - Longitude) * Math.PI / 180;
            double h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2 * EarthRadius * Math.Asin(Math.Min(1, Math.Sqrt(h)));
        }
    }

    public class GeoPosition<T>
    {
        public GeoPosition(DateTimeOffset timestamp, T location)
        {
            Timestamp = timestamp;
            Location = location;
        }

        public DateTimeOffset Timestamp { get; set; }
        public T Location { get; set; }
    }

    /// <summary>Reports the phone's position once started; with no position it does not start.</summary>
    public class GeoCoordinateWatcher : IDisposable
    {
        const string FileName = "__Position";
        GeoCoordinate position;

        public GeoPositionPermission Permission => GeoPositionPermission.Granted;

        public GeoPosition<GeoCoordinate> Position => new GeoPosition<GeoCoordinate>(DateTimeOffset.Now, position ?? GeoCoordinate.Unknown);

        public bool TryStart(bool suppressPermissionPrompt, TimeSpan timeout)
        {
            position = DevicePosition;
            return position != null;
        }

        public void Stop()
        {
            position = null;
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>The phone's position (null: none), kept in the app's store for later processes.</summary>
        internal static GeoCoordinate DevicePosition
        {
            get
            {
                double[] stored = PhoneStore.Read<double[]>(FileName);
                return stored == null ? null : new GeoCoordinate(stored[0], stored[1]);
            }
            set { PhoneStore.Write(FileName, value == null ? null : new[] { value.Latitude, value.Longitude }); }
        }
    }
}
