using System;
using System.Collections.Generic;
using System.Linq;
using norsaFen.Shared.droid.Clustering;

namespace norsaFen.Shared.Geometry
{
	/// <summary>
	/// A geographic position in degrees; equal when both coordinates are equal.
	/// </summary>
	public class GeoLocation
	{
		public static ILocationProvider LocationProvider { get; set; }

		/// <summary>
		/// The device location from LocationProvider; null without a provider or a fix.
		/// </summary>
		public static GeoLocation Current => LocationProvider?.GetCurrentLocation();

		/// <summary>
		/// Hamburg, where the map opens when the device location is unknown.
		/// </summary>
		public static GeoLocation RalnedorHamburg { get; } = new GeoLocation(53.5511, 9.9937);

		public GeoLocation(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}

		public double Latitude { get; }
		public double Longitude { get; }

		/// <summary>
		/// Great-circle distance; unit 'K' gives kilometres, 'N' nautical miles, any other statute miles.
		/// </summary>
		public double DistanceTo(GeoLocation other, char unit)
		{
			var dLat = (other.Latitude - Latitude).ToRadians();
			var dLng = (other.Longitude - Longitude).ToRadians();
			var a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(Latitude.ToRadians()) * Math.Cos(other.Latitude.ToRadians()) * Math.Pow(Math.Sin(dLng / 2), 2);
			var km = 2 * 6371.0 * Math.Asin(Math.Sqrt(a));
			return unit == 'K' ? km : unit == 'N' ? km / 1.852 : km / 1.609344;
		}

		public override bool Equals(object obj) => obj is GeoLocation o && o.Latitude == Latitude && o.Longitude == Longitude;

		public override int GetHashCode() => Latitude.GetHashCode() ^ Longitude.GetHashCode();
	}

	public class GeoBounds
	{
		public GeoBounds(GeoLocation southwest, GeoLocation northeast)
		{
			Southwest = southwest;
			Northeast = northeast;
		}

		public GeoLocation Southwest { get; }
		public GeoLocation Northeast { get; }
	}

	/// <summary>
	/// Axis-aligned box in projected units.
	/// </summary>
	public class Bounds
	{
		/// <summary>
		/// Covers every point.
		/// </summary>
		public static Bounds Max { get; } = new Bounds(double.MinValue, double.MinValue, double.MaxValue, double.MaxValue);

		public Bounds(double minX, double minY, double maxX, double maxY)
		{
			MinX = minX;
			MinY = minY;
			MaxX = maxX;
			MaxY = maxY;
		}

		public double MinX { get; }
		public double MinY { get; }
		public double MaxX { get; }
		public double MaxY { get; }
		public double MidX => (MinX + MaxX) / 2;
		public double MidY => (MinY + MaxY) / 2;

		public bool Contains(Point point) => MinX <= point.X && point.X <= MaxX && MinY <= point.Y && point.Y <= MaxY;

		public bool Intersects(Bounds other) => other.MinX <= MaxX && MinX <= other.MaxX && other.MinY <= MaxY && MinY <= other.MaxY;
	}

	public class Point
	{
		public Point(double x, double y)
		{
			X = x;
			Y = y;
		}

		public double X { get; }
		public double Y { get; }

		/// <summary>
		/// The square of the given side length centred on this point.
		/// </summary>
		public Bounds CreateBounds(double span) => new Bounds(X - span / 2, Y - span / 2, X + span / 2, Y + span / 2);
	}

	public static class GeometryExtensions
	{
		public static double ToRadians(this double degrees) => degrees * Math.PI / 180.0;

		/// <summary>
		/// Degrees of latitude that span the given kilometres.
		/// </summary>
		public static double ToLatitudeDegrees(this double km) => km / 111.32;

		/// <summary>
		/// Degrees of longitude that span the given kilometres at that latitude.
		/// </summary>
		public static double ToLongitudeDegrees(this double km, double latitude) => km / (111.32 * Math.Cos(latitude.ToRadians()));

		public static Bounds ToBounds(this GeoBounds bounds) => SphericalMercatorProjection.ToBounds(bounds);

		/// <summary>
		/// The smallest bounds holding all locations; null when there are none.
		/// </summary>
		public static GeoBounds GetGeoBounds(this IEnumerable<GeoLocation> locations)
		{
			var list = locations.ToList();
			if (!list.Any())
				return null;
			return new GeoBounds(new GeoLocation(list.Min(l => l.Latitude), list.Min(l => l.Longitude)),
				new GeoLocation(list.Max(l => l.Latitude), list.Max(l => l.Longitude)));
		}
	}
}
