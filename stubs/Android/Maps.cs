// Stands in for the Google Play services maps binding (Android.Gms.Maps, Android.Gms.Maps.Model): a map that keeps its camera, markers and circles and draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using AndroidHost;

namespace Android.Gms.Maps
{
	[Register("com.google.android.gms.maps.MapView")]
	public class MapView : FrameLayout
	{
		internal readonly GoogleMap Map = new GoogleMap();
		internal bool Ready;

		public MapView(Context context, IAttributeSet attrs = null) : base(context, attrs) { }

		/// <summary>
		/// These lifecycle calls do nothing in this stub, unlike the Google Play services MapView,
		/// which needs them forwarded from its activity to run the map.
		/// </summary>
		public void OnCreate(Bundle savedInstanceState) { }
		public void OnResume() { }
		public void OnPause() { }
		public void OnDestroy() { }
		public void OnSaveInstanceState(Bundle outState) { }

		/// <summary>The map is ready on the next turn of the UI loop.</summary>
		public void GetMapAsync(IOnMapReadyCallback callback) => Host.Current.Post(() =>
		{
			Ready = true;
			callback.OnMapReady(Map);
		});
	}

	public interface IOnMapReadyCallback
	{
		void OnMapReady(GoogleMap googleMap);
	}

	/// <summary>
	/// The visible region follows from the camera by the Web Mercator projection on a 1080 x 1920 px
	/// screen of density 2.625 with 256 dp tiles. A camera change is reported on the UI loop.
	/// </summary>
	public class GoogleMap : Java.Lang.Object
	{
		/// <summary>
		/// The screen size is fixed here, so the visible region and the bounds fit ignore the
		/// view's own size, unlike Google Play services, which uses the laid-out map view.
		/// </summary>
		internal const double ScreenWidth = 1080, ScreenHeight = 1920, TilePx = 256 * 2.625;
		internal readonly List<Marker> Markers = new List<Marker>();
		internal readonly List<Circle> Circles = new List<Circle>();
		internal IOnCameraChangeListener CameraListener;
		internal IOnMarkerClickListener MarkerListener;
		internal IOnMapClickListener ClickListener;
		private int nextMarker;
		private bool changePending;

		internal GoogleMap() { }

		public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), 2);
		public bool MyLocationEnabled { get; set; }
		public Projection Projection => new Projection(VisibleBounds());

		public void SetOnCameraChangeListener(IOnCameraChangeListener listener) => CameraListener = listener;
		public void SetOnMarkerClickListener(IOnMarkerClickListener listener) => MarkerListener = listener;
		public void SetOnMapClickListener(IOnMapClickListener listener) => ClickListener = listener;

		public Marker AddMarker(MarkerOptions options)
		{
			var marker = new Marker("m" + nextMarker++, options);
			Markers.Add(marker);
			return marker;
		}

		public Circle AddCircle(CircleOptions options)
		{
			var circle = new Circle(this, options);
			Circles.Add(circle);
			return circle;
		}

		public void Clear()
		{
			Markers.Clear();
			Circles.Clear();
		}

		public void MoveCamera(CameraUpdate update)
		{
			CameraPosition = update.Apply(this);
			if (changePending)
				return;
			changePending = true;
			Host.Current.Post(() =>
			{
				changePending = false;
				CameraListener?.OnCameraChange(CameraPosition);
			});
		}

		/// <summary>
		/// This stub jumps at once and reports the change as MoveCamera does, unlike Google Play
		/// services, which moves the camera over an animation.
		/// </summary>
		public void AnimateCamera(CameraUpdate update) => MoveCamera(update);

		internal static double X(double lng) => (lng + 180) / 360;
		internal static double Y(double lat) => 0.5 - Math.Log(Math.Tan(Math.PI / 4 + Math.Clamp(lat, -85.0511, 85.0511) * Math.PI / 360)) / (2 * Math.PI);
		internal static double Lat(double y) => Math.Atan(Math.Sinh(Math.PI * (1 - 2 * y))) * 180 / Math.PI;
		internal static double Lng(double x) => ((x * 360) % 360 + 360) % 360 - 180;
		internal static double World(float zoom) => TilePx * Math.Pow(2, zoom);

		private LatLngBounds VisibleBounds()
		{
			var world = World(CameraPosition.Zoom);
			var dx = ScreenWidth / 2 / world;
			var dy = ScreenHeight / 2 / world;
			var x = X(CameraPosition.Target.Longitude);
			var y = Y(CameraPosition.Target.Latitude);
			var whole = dx >= 0.5;
			return new LatLngBounds(new LatLng(Lat(Math.Min(1, y + dy)), whole ? -180 : Lng(x - dx)), new LatLng(Lat(Math.Max(0, y - dy)), whole ? 180 : Lng(x + dx)));
		}

		public interface IOnCameraChangeListener
		{
			void OnCameraChange(CameraPosition position);
		}

		public interface IOnMarkerClickListener
		{
			bool OnMarkerClick(Marker marker);
		}

		public interface IOnMapClickListener
		{
			void OnMapClick(LatLng point);
		}
	}

	public class CameraUpdate : Java.Lang.Object
	{
		internal readonly Func<GoogleMap, CameraPosition> Apply;
		internal CameraUpdate(Func<GoogleMap, CameraPosition> apply) { Apply = apply; }
	}

	public static class CameraUpdateFactory
	{
		public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate(m => new CameraPosition(latLng, Math.Clamp(zoom, 2, 21)));

		/// <summary>The largest zoom that shows the bounds with the padding on every side.</summary>
		public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding) => new CameraUpdate(m =>
		{
			double x1 = GoogleMap.X(bounds.Southwest.Longitude), x2 = GoogleMap.X(bounds.Northeast.Longitude);
			double y1 = GoogleMap.Y(bounds.Southwest.Latitude), y2 = GoogleMap.Y(bounds.Northeast.Latitude);
			if (x2 < x1)
				x2 += 1;
			var fit = Math.Min((GoogleMap.ScreenWidth - 2 * padding) / Math.Max(x2 - x1, 1e-9), (GoogleMap.ScreenHeight - 2 * padding) / Math.Max(y1 - y2, 1e-9));
			var zoom = (float)Math.Log2(fit / GoogleMap.TilePx);
			return new CameraPosition(new LatLng(GoogleMap.Lat((y1 + y2) / 2), GoogleMap.Lng((x1 + x2) / 2)), Math.Clamp(zoom, 2, 21));
		});
	}

	public class Projection : Java.Lang.Object
	{
		internal Projection(LatLngBounds bounds) { VisibleRegion = new VisibleRegion(bounds); }
		public VisibleRegion VisibleRegion { get; }
	}

	/// <summary>Shows no imagery: every position is reported as having no panorama.</summary>
	[Register("com.google.android.gms.maps.StreetViewPanoramaView")]
	public class StreetViewPanoramaView : FrameLayout
	{
		public StreetViewPanoramaView(Context context, IAttributeSet attrs = null) : base(context, attrs) { }

		/// <summary>
		/// As with MapView, these lifecycle calls do nothing here, while the Google Play services
		/// panorama view needs them forwarded.
		/// </summary>
		public void OnCreate(Bundle savedInstanceState) { }
		public void OnResume() { }
		public void OnPause() { }
		public void OnDestroy() { }
		public void GetStreetViewPanoramaAsync(IOnStreetViewPanoramaReadyCallback callback) =>
			Host.Current.Post(() => callback.OnStreetViewPanoramaReady(new StreetViewPanorama()));
	}

	public interface IOnStreetViewPanoramaReadyCallback
	{
		void OnStreetViewPanoramaReady(StreetViewPanorama panorama);
	}

	public class StreetViewPanorama : Java.Lang.Object
	{
		private IOnStreetViewPanoramaChangeListener listener;

		internal StreetViewPanorama() { }

		public void SetOnStreetViewPanoramaChangeListener(IOnStreetViewPanoramaChangeListener listener) => this.listener = listener;
		public void SetPosition(LatLng position) => Host.Current.Post(() => listener?.OnStreetViewPanoramaChange(null));

		public interface IOnStreetViewPanoramaChangeListener
		{
			void OnStreetViewPanoramaChange(StreetViewPanoramaLocation location);
		}
	}
}

namespace Android.Gms.Maps.Model
{
	public class LatLng : Java.Lang.Object
	{
		public LatLng(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
		public double Latitude { get; }
		public double Longitude { get; }
		public override string ToString() => FormattableString.Invariant($"{Latitude:0.#####},{Longitude:0.#####}");
	}

	public class LatLngBounds : Java.Lang.Object
	{
		public LatLngBounds(LatLng southwest, LatLng northeast) { Southwest = southwest; Northeast = northeast; }
		public LatLng Southwest { get; }
		public LatLng Northeast { get; }

		/// <summary>Bounds whose west edge lies east of their east edge cross the antimeridian.</summary>
		public bool Contains(LatLng point) =>
			point.Latitude >= Southwest.Latitude && point.Latitude <= Northeast.Latitude &&
			(Southwest.Longitude <= Northeast.Longitude
				? point.Longitude >= Southwest.Longitude && point.Longitude <= Northeast.Longitude
				: point.Longitude >= Southwest.Longitude || point.Longitude <= Northeast.Longitude);
	}

	public class VisibleRegion : Java.Lang.Object
	{
		internal VisibleRegion(LatLngBounds bounds) { LatLngBounds = bounds; }
		public LatLngBounds LatLngBounds { get; }
	}

	public class CameraPosition : Java.Lang.Object
	{
		internal CameraPosition(LatLng target, float zoom) { Target = target; Zoom = zoom; }
		public LatLng Target { get; }
		public float Zoom { get; }
	}

	public class BitmapDescriptor : Java.Lang.Object
	{
		internal readonly string Name;
		internal BitmapDescriptor(string name) { Name = name; }
	}

	public static class BitmapDescriptorFactory
	{
		public const float HueRed = 0;
		public const float HueAzure = 210;

		public static BitmapDescriptor DefaultMarker(float hue) => new BitmapDescriptor(hue == HueRed ? "red" : hue == HueAzure ? "azure" : "hue " + hue);
		public static BitmapDescriptor FromBitmap(Bitmap image) => new BitmapDescriptor($"bitmap {image.Width}x{image.Height} \"{image.Text}\"");
	}

	public class MarkerOptions : Java.Lang.Object
	{
		internal BitmapDescriptor Icon;
		internal LatLng Position;
		internal string Title;

		public MarkerOptions SetIcon(BitmapDescriptor icon) { Icon = icon; return this; }
		public MarkerOptions SetPosition(LatLng position) { Position = position; return this; }
		public MarkerOptions SetTitle(string title) { Title = title; return this; }
	}

	public class Marker : Java.Lang.Object
	{
		internal readonly LatLng Position;
		internal readonly string Title;
		internal BitmapDescriptor Icon;

		internal Marker(string id, MarkerOptions options)
		{
			Id = id;
			Position = options.Position;
			Title = options.Title;
			Icon = options.Icon;
		}

		public string Id { get; }
		public void SetIcon(BitmapDescriptor icon) => Icon = icon;
	}

	public class CircleOptions : Java.Lang.Object
	{
		internal LatLng Center;
		internal double Radius;

		public CircleOptions InvokeCenter(LatLng center) { Center = center; return this; }
		public CircleOptions InvokeRadius(double radius) { Radius = radius; return this; }
		/// <summary>
		/// Fill color, stroke color, stroke width and z-index are ignored in this stub, while
		/// Google Play services keeps them for drawing the circle.
		/// </summary>
		public CircleOptions InvokeFillColor(int color) => this;
		public CircleOptions InvokeStrokeColor(int color) => this;
		public CircleOptions InvokeStrokeWidth(float width) => this;
		public CircleOptions InvokeZIndex(float zIndex) => this;
	}

	public class Circle : Java.Lang.Object
	{
		private readonly GoogleMap map;
		internal readonly CircleOptions Options;

		internal Circle(GoogleMap map, CircleOptions options) { this.map = map; Options = options; }

		public bool Visible { get; set; } = true;
		public void Remove() => map.Circles.Remove(this);
	}

	public class StreetViewPanoramaLocation : Java.Lang.Object { }
}
