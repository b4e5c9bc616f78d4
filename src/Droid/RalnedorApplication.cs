/*
 * Android application entry that plugs platform location and device services into the shared code
 * and loads the bundled database through the bootstrapper. It then passes any stored device token
 * to the resolver and refreshes the profile when the session is valid.
 */
using System;
using Android.App;
using Android.Runtime;
using Java.Lang;
using norsaFen.Droid.Tools;
using norsaFen.Shared.Actions;
using norsaFen.Shared.DeviceManagement;
using norsaFen.Shared.Geometry;
using norsaFen.Shared.Runtime;
using Exception = System.Exception;
using norsaFen.Shared;
using System.Threading.Tasks;

namespace norsaFen.Droid
{
	[Application]
	public class RalnedorApplication : Application
	{
		public RalnedorApplication (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		public override async void OnCreate ()
		{
			base.OnCreate ();
			GeoLocation.LocationProvider = new AndroidLocationProvider (BaseContext);

			ApplicationLog.Track("Droid App Started");

			Device.DeviceResolver = new AndroidDeviceResolver ();

			// Android starts the first activity as soon as OnCreate returns, so the bootstrap is
			// finished first: the activities read the session and the database it sets up.
			using (var inputStream = Assets.Open ("main.db"))
				Task.Run (() => BootStrapper.ExecuteAsync (inputStream)).GetAwaiter ().GetResult ();

			// The cast holds because the resolver was set to an AndroidDeviceResolver above.
			if (!string.IsNullOrEmpty (Session.Current.DeviceToken)) {
				((AndroidDeviceResolver)Device.DeviceResolver).SetToken (Session.Current.DeviceToken);
				Android.Util.Log.Debug ("RALNEDORApplication", Session.Current.DeviceToken);
			}

			// OnCreate is async void, so it returns to Android at this await; the profile refresh
			// and the final log entry may run after the first activity starts.
			if (Session.Current.IsValid)
				await Task.Run (async () => await Session.Current.RefreshProfileAsync ());

			ApplicationLog.Track("Finished");
		}

		/// <summary>
		/// Low-memory signals go through the error-report path as an exception.
		/// </summary>
		public override void OnLowMemory ()
		{
			ApplicationLog.Report(new Exception("OnLowMemory"));
		}

	}
}
