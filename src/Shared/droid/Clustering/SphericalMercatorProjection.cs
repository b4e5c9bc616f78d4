/*
 * Maps latitude and longitude onto a unit square with the spherical Mercator formula, with X
 * growing east and Y growing south. It also turns a geographic box into the matching projected
 * Bounds.
 */
using System;
using norsaFen.Shared.Geometry;

namespace norsaFen.Shared.droid.Clustering
{
    public static class SphericalMercatorProjection
    {
        public static Point ToPoint(GeoLocation location)
        {
            // Longitude -180 maps to 0, 0 maps to 0.5, and 180 maps to 1.
            double X = location.Longitude / 360.0 + 0.5;
            var siny = Math.Sin(location.Latitude.ToRadians());
            // Latitude 0 gives siny 0 and log 1 = 0, so Y is 0.5. Northern latitudes give a Y
            // below 0.5.
            double Y = 0.5 * Math.Log((1 + siny) / (1 - siny)) / (-2 * Math.PI) + 0.5;
            return new Point(X, Y);
        }

        public static Bounds ToBounds(GeoBounds bounds)
        {
            var northEast = ToPoint(bounds.Northeast);
            var southWest = ToPoint(bounds.Southwest);
            // The north-east corner has the smaller Y, so it supplies the minimum Y, and the
            // south-west corner supplies the maximum.
            return new Bounds(southWest.X, northEast.Y, northEast.X, southWest.Y);
        }
    }
}
