using Android.Content;
using Android.Locations;
using norsaFen.Shared.Geometry;

namespace norsaFen.Droid.Tools
{
	/// <summary>
	/// The device location as the last fix of the GPS provider; null when there is none.
	/// </summary>
	public class AndroidLocationProvider : ILocationProvider
	{
		private readonly Context context;

		public AndroidLocationProvider(Context context)
		{
			this.context = context;
		}

		public GeoLocation GetCurrentLocation()
		{
			var locationManager = context.GetSystemService(Context.LocationService) as LocationManager;
			var location = locationManager?.GetLastKnownLocation(LocationManager.GpsProvider);
			return location == null ? null : new GeoLocation(location.Latitude, location.Longitude);
		}
	}
}
