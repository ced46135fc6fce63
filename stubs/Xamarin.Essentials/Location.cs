// Stands in for Xamarin.Essentials.Location and DistanceUnits, with great-circle (haversine)
// distances.
using System;

namespace Xamarin.Essentials
{
    public enum DistanceUnits
    {
        Kilometers,
        Miles
    }

    /// <summary>
    /// Only latitude and longitude are kept; the library's Location also has altitude, accuracy, a
    /// timestamp and more.
    /// </summary>
    public class Location
    {
        const double EarthRadiusKm = 6371.0;
        const double KmPerMile = 1.609344;

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public static double CalculateDistance(Location locationStart, Location locationEnd, DistanceUnits units)
        {
            if (locationStart == null)
                throw new ArgumentNullException(nameof(locationStart));
            if (locationEnd == null)
                throw new ArgumentNullException(nameof(locationEnd));
            return CalculateDistance(locationStart.Latitude, locationStart.Longitude, locationEnd.Latitude, locationEnd.Longitude, units);
        }

        static double CalculateDistance(double latitudeStart, double longitudeStart, double latitudeEnd, double longitudeEnd, DistanceUnits units)
        {
            double dLat = ToRadians(latitudeEnd - latitudeStart);
            double dLon = ToRadians(longitudeEnd - longitudeStart);
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                       Math.Cos(ToRadians(latitudeStart)) * Math.Cos(ToRadians(latitudeEnd)) *
                       Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            double km = EarthRadiusKm * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            return units == DistanceUnits.Miles ? km / KmPerMile : km;
        }

        static double ToRadians(double degrees) => degrees * Math.PI / 180.0;

        public override string ToString() => $"Latitude: {Latitude}, Longitude: {Longitude}";
    }
}
