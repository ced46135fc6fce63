// Stands in for Xamarin.Forms.Maps' Position, Distance and MapSpan.
using System;

namespace Xamarin.Forms.Maps
{
    public struct Position : IEquatable<Position>
    {
        public Position(double latitude, double longitude)
        {
            Latitude = Math.Min(Math.Max(latitude, -90.0), 90.0);
            Longitude = Math.Min(Math.Max(longitude, -180.0), 180.0);
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public bool Equals(Position other) => Latitude == other.Latitude && Longitude == other.Longitude;
        public override bool Equals(object obj) => obj is Position p && Equals(p);
        public override int GetHashCode() => Latitude.GetHashCode() * 397 ^ Longitude.GetHashCode();
        public override string ToString() => $"{Latitude}, {Longitude}";
    }

    /// <summary>
    /// Only Meters, Kilometers and FromMiles exist here; the library's Distance also has Miles,
    /// FromMeters and FromKilometers.
    /// </summary>
    public struct Distance
    {
        const double MetersPerMile = 1609.344;

        public Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }
        public double Kilometers => Meters / 1000.0;

        public static Distance FromMiles(double miles) => new Distance(miles * MetersPerMile);
    }

    /// <summary>
    /// The library's MapSpan also offers members such as Radius and WithZoom, which this stub
    /// lacks.
    /// </summary>
    public sealed class MapSpan
    {
        const double EarthCircumferenceKm = 6371.0 * 2 * Math.PI;

        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = Math.Min(Math.Max(latitudeDegrees, 8.993216059693417e-05), 90.0);
            LongitudeDegrees = Math.Min(Math.Max(longitudeDegrees, 8.993216059693417e-05), 180.0);
        }

        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            // A circle of the radius fits in a span twice as high and wide; a degree of longitude
            // shrinks with the cosine of the latitude.
            double latDegrees = radius.Kilometers / EarthCircumferenceKm * 360;
            double lonDegrees = radius.Kilometers / (EarthCircumferenceKm * Math.Cos(center.Latitude * Math.PI / 180)) * 360;
            return new MapSpan(center, 2 * latDegrees, 2 * lonDegrees);
        }

        public override string ToString() => $"{Center} ({LatitudeDegrees:0.#####}° x {LongitudeDegrees:0.#####}°)";
    }
}
