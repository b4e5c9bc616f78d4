using System;
using Android.Content;
using Android.Gms.Maps.Model;
using norsaFen.Shared.Data;
using norsaFen.Shared.Geometry;
using LatLng = Android.Gms.Maps.Model.LatLng;

namespace norsaFen.Droid
{
	/// <summary>
	/// Calls and mails through other apps, and conversions between the map types and the shared
	/// geometry.
	/// </summary>
	public static class Extensions
	{
		/// <summary>
		/// Calls the number at once; a "tel:" url is accepted as well.
		/// </summary>
		public static void StartCall(this Context context, string number)
		{
			if (number.StartsWith("tel:", StringComparison.OrdinalIgnoreCase))
				number = number.Substring(4);
			context.StartActivity(new Intent(Intent.ActionCall, Android.Net.Uri.Parse("tel:" + number)));
		}

		/// <summary>
		/// Opens a new mail to the address in the user's mail app.
		/// </summary>
		public static void StartEmail(this Context context, string email)
		{
			context.StartActivity(new Intent(Intent.ActionSendto, Android.Net.Uri.Parse("mailto:" + email)));
		}

		public static LatLng ToLatLng(this GeoLocation location) => new LatLng(location.Latitude, location.Longitude);

		public static GeoLocation ToGeoLocation(this LatLng latLng) => new GeoLocation(latLng.Latitude, latLng.Longitude);

		public static GeoBounds ToGeoBounds(this LatLngBounds bounds) => new GeoBounds(bounds.Southwest.ToGeoLocation(), bounds.Northeast.ToGeoLocation());

		public static LatLngBounds ToLatLngBounds(this GeoBounds bounds) => new LatLngBounds(bounds.Southwest.ToLatLng(), bounds.Northeast.ToLatLng());

		public static LatLng GetLatLng(this Partner partner) => partner.Location.ToLatLng();
	}
}
