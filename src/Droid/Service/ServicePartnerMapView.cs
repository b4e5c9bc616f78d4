/*
 * Draws partners from the shared partner cache on a Google map as clustered markers, highlights
 * the session's selected partner, and turns marker and map taps into partner selections.
 * OnMapReady sets the camera from restored state, the last GPS fix or a default location. It then
 * builds a ClusterManager from the cache's search tree and registers for camera, marker and map
 * events. Each camera change clears the map and redraws the clusters for the visible region and
 * zoom, filling three dictionaries that connect markers to partners and clusters.
 * RenderCurrentPartner then recolours the selected partner's marker and adds its radius circle.
 * Many members need GoogleMap, which is null until OnMapReady.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Runtime;
using Android.Util;
using norsaFen.Shared.Data;
using norsaFen.Shared.Geometry;
using norsaFen.Shared;
using norsaFen.Shared.Runtime;
using norsaFen.Shared.droid.Clustering;
using Android.Locations;
using Android.OS;
using LatLng = Android.Gms.Maps.Model.LatLng;

namespace norsaFen.Droid.Service
{
    /// <summary>
    /// Registers the class under a Java name so layouts can inflate it by that name.
    /// </summary>
    [Register("com.lanteza.quamedex.ServicePartnerMapFragment")]
    public class ServicePartnerMapView : MapView, IOnMapReadyCallback, GoogleMap.IOnCameraChangeListener, GoogleMap.IOnMarkerClickListener, GoogleMap.IOnMapClickListener
    {
        /// <summary>
        /// Marker id to cluster, so a tap on a cluster marker can zoom to its items.
        /// </summary>
        private readonly Dictionary<string, Cluster<Partner>> clusterMarkers;
        /// <summary>
        /// Marker id to single partner, used to turn marker taps into selections.
        /// </summary>
        private readonly Dictionary<string, Partner> itemMarkers;
        /// <summary>
        /// Reverse lookup from partner to marker, so RenderCurrentPartner can recolour the selected
        /// partner's marker; all three dictionaries are emptied on each redraw.
        /// </summary>
        private readonly Dictionary<Partner, Marker> markerItems;
        /// <summary>
        /// Cluster icon bitmaps cached by GetBucket value and kept across redraws.
        /// </summary>
        private readonly Dictionary<int, BitmapDescriptor> icons;

        private readonly ClusterIconGenerator clusterIconGenerator;

        /// <summary>
        /// Ascending cluster-size thresholds used by GetBucket for icon labels and caching.
        /// </summary>
        private static readonly int[] Buckets = { 10, 20, 50, 100, 200, 500, 1000 };

        private ClusterManager<Partner> clusterManager;
        private IOnPartnerSelectionListener onPartnerSelectListener;
        private LocationManager locationManager;
        private Marker currentItemMarker;
        private Circle circle;
        /// <summary>
        /// Camera restored from saved state; SetLocation prefers it over the device location.
        /// </summary>
        private CameraUpdate cameraUpdate;
        /// <summary>
        /// Camera target of the last redraw; OnCameraChange skips events with the same target, and
        /// Refresh resets this to force a redraw.
        /// </summary>
        private GeoLocation currentCameraLocation = null;

        public GoogleMap GoogleMap { get; private set; }

        public ServicePartnerMapView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            icons = new Dictionary<int, BitmapDescriptor>();
			clusterMarkers = new Dictionary<string, Cluster<Partner>>();
			itemMarkers = new Dictionary<string, Partner>();
			markerItems = new Dictionary<Partner, Marker>();
			clusterIconGenerator = new ClusterIconGenerator(Context);
		}

        /// <summary>
        /// Camera state is written into the bundle only while a map exists, with the base state
        /// inside it; without a map the base state is returned.
        /// </summary>
        protected override IParcelable OnSaveInstanceState()
		{
            if (GoogleMap != null)
            {
                Bundle bundle = new Bundle();
                bundle.PutParcelable("superState", base.OnSaveInstanceState());
                bundle.PutDouble("lat", GoogleMap.CameraPosition.Target.Latitude);
                bundle.PutDouble("lng", GoogleMap.CameraPosition.Target.Longitude);
                bundle.PutFloat("zoom", GoogleMap.CameraPosition.Zoom);

                // MapView's Bundle overload stores the map's own state in the same bundle, next to
                // the camera values.
                base.OnSaveInstanceState(bundle);
                return bundle;
            }

            return base.OnSaveInstanceState();
        }

        protected override void OnRestoreInstanceState(IParcelable state)
        {

            if (state is Bundle bundle)
            {
                var lat = bundle.GetDouble("lat");
                var lng = bundle.GetDouble("lng");
                var zoom = bundle.GetFloat("zoom");


                // Only stored here; SetLocation applies it once the map is ready.
                cameraUpdate = CameraUpdateFactory.NewLatLngZoom(new LatLng(lat, lng), zoom);
                // The wrapped base state is unpacked before being handed to the base class.
                base.OnRestoreInstanceState((IParcelable)bundle.GetParcelable("superState"));
                return;
            }

            base.OnRestoreInstanceState(state);
        }

        public async void OnMapReady(GoogleMap googleMap)
        {
            GoogleMap = googleMap;

            var locationPermissions = new string[]
            {
                Android.Manifest.Permission.AccessFineLocation, // this will ask for coarse too!
                Android.Manifest.Permission.AccessCoarseLocation,
            };
            // Assumes the view sits in a RalnedorActivity. Without the permission, locationManager
            // stays null, which disables the my-location layer and the GPS fallback.
            var response = await (this.Context as RalnedorActivity).RequestPermissionAsync(locationPermissions);
            if (response == Permission.Granted)
                locationManager = this.Context.GetSystemService(Context.LocationService) as LocationManager;

            googleMap.MyLocationEnabled = locationManager != null;
            SetLocation();

            // The cluster manager and listeners are set up only after the search tree loads,
            // because OnCameraChange queries clusterManager.
            var searchTree = await PartnerCache.Instance.GetSearchTreeAsync();

            this.clusterManager = new ClusterManager<Partner>(searchTree);
            googleMap.SetOnCameraChangeListener(this);
            googleMap.SetOnMarkerClickListener(this);
            googleMap.SetOnMapClickListener(this);

            // Draws the initial clusters without waiting for a camera event.
            OnCameraChange(googleMap.CameraPosition);
            RenderCurrentPartner();
        }

        public async void Refresh()
        {
            if (GoogleMap == null)
                return;

            var searchTree = await PartnerCache.Instance.GetSearchTreeAsync();
            // Rebuilds clustering from the cache's current search tree so updated partner data is
            // used.
            this.clusterManager = new ClusterManager<Partner>(searchTree);

            // force refresh
            currentCameraLocation = null;
            OnCameraChange(GoogleMap.CameraPosition);
            RenderCurrentPartner();
        }

        /// <summary>
        /// Moves the highlight to Session.Current.Partner: the previous marker reverts to the red
        /// default and its circle is removed. A new highlight needs the partner to have its own
        /// marker, so a partner inside a cluster gets none.
        /// </summary>
        public void RenderCurrentPartner()
        {
            // remove currentpartner marker + circle
            if (circle != null)
            {
                circle.Remove();
                circle = null;
            }
            if (currentItemMarker != null)
            {
                currentItemMarker.SetIcon(BitmapDescriptorFactory.DefaultMarker(BitmapDescriptorFactory.HueRed));
                currentItemMarker = null;
            }

            var partner = Session.Current.Partner;
            if (partner != null)
            {
                if (markerItems.TryGetValue(partner, out currentItemMarker))
                {
                    currentItemMarker.SetIcon(BitmapDescriptorFactory.DefaultMarker(BitmapDescriptorFactory.HueAzure));
                    if (partner.PickupReturnRadius > 0)
                    {
                        var circleOptions = new CircleOptions();
                        // The circle radius is in metres, so a PickupReturnRadius of 2.5 becomes
                        // 2500 m.
                        circleOptions.InvokeCenter(partner.GetLatLng())
                                     .InvokeFillColor(Color.Argb(20, 0, 50, 240))
                                     .InvokeStrokeColor(Color.Argb(50, 0, 50, 240))
                                     .InvokeZIndex(1)
                                     .InvokeStrokeWidth(2f)
                                     .InvokeRadius(partner.PickupReturnRadius * 1000);

                        // GoogleMap is set here, since markerItems only gets entries during
                        // redraws after OnMapReady.
                        circle = GoogleMap.AddCircle(circleOptions);
                        circle.Visible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Maps an item count to an icon bucket: counts below 10 keep their own value, and larger
        /// counts round down to the highest threshold they reach, capped at 1000. E.g. 7 gives 7,
        /// 10 gives 10, 35 gives 20 (35 &lt; 50 at i = 1) and 1500 gives 1000.
        /// </summary>
        public int GetBucket(Cluster<Partner> cluster)
        {

            if (cluster.Items.Count < Buckets[0])
                return cluster.Items.Count;

            for (var i = 0; i < Buckets.Length - 1; i++)
                if (cluster.Items.Count < Buckets[i + 1])
                    return Buckets[i];

            return Buckets[Buckets.Length - 1];
        }

        private void SetLocation()
        {
            // A local copy, so the restored camera field is not overwritten by the fallbacks.
            var cameraUpdate = this.cameraUpdate;
            if (cameraUpdate == null)
            {
                // Only the GPS provider's last fix is consulted, and it is used at zoom 10.
                var location = locationManager?.GetLastKnownLocation(LocationManager.GpsProvider);
                if (location != null)
                    cameraUpdate = CameraUpdateFactory.NewLatLngZoom(new LatLng(location.Latitude, location.Longitude), 10f);
                else
                    // no locationmanager or no hardware, use default location
                    cameraUpdate = CameraUpdateFactory.NewLatLngZoom(GeoLocation.RalnedorHamburg.ToLatLng(), 10f);
            }
            GoogleMap.MoveCamera(cameraUpdate);

            // After the camera is placed, an off-screen selected partner is brought into view by
            // animating to it at the current zoom.
            if (Shared.Runtime.Session.Current.Partner != null)
            {
                var latLng = Shared.Runtime.Session.Current.Partner.Location.ToLatLng();
                var visibleRegion = GoogleMap.Projection.VisibleRegion;
                if (!visibleRegion.LatLngBounds.Contains(latLng))
                {
                    var zoom = GoogleMap.CameraPosition.Zoom;
                    var update = CameraUpdateFactory.NewLatLngZoom(latLng, zoom);
                    GoogleMap.AnimateCamera(update);
                }
            }
        }

        public void ClearMap()
        {
            // throws sometimes NullReferenceException in android, seems to be a google issue, could not reproduce it
            // https://github.com/googlemaps/android-maps-utils/issues/231
            try
            {
			    // The dictionaries are emptied first, so a throwing GoogleMap.Clear leaves no stale
			    // entries behind for the next markers of the same partners.
			    clusterMarkers.Clear();
			    itemMarkers.Clear();
			    markerItems.Clear();
                GoogleMap.Clear();
		    }
		    catch (Exception)
            {
            }
        }

        /// <summary>
        /// Redraws the whole map for the new visible region and zoom, turning single-item clusters
        /// into partner markers and larger ones into cluster icons. Any exception ends the redraw
        /// silently, leaving whatever was already drawn.
        /// </summary>
        public void OnCameraChange(CameraPosition position)
        {
            try
            {
                var geoLocation = position.Target.ToGeoLocation();
                if (geoLocation.Equals(currentCameraLocation))
                {
                    return; // if you remove this, performance on big clusters gets really bad cause the center changes slightly everytime
                }

                currentCameraLocation = geoLocation;

                // The old marker is about to be removed by ClearMap, so RenderCurrentPartner must
                // not recolour it.
                currentItemMarker = null;
                var zoom = new Zoom(GoogleMap.CameraPosition.Zoom);
                var bounds = GoogleMap.Projection.VisibleRegion.LatLngBounds.ToGeoBounds().ToBounds();
                var clusters = clusterManager.GetCluster(zoom, bounds);

                // The map is emptied only after the new clusters have been obtained.
                ClearMap();

                clusters.ForEach(c =>
                {
                    if (c.Items.Count == 1)
                        RenderPartnerMarker(c.Items);
                    else
                        RenderCluster(c);
                });
            }
            catch (Exception)
            {

            }
        }

        private void RenderCluster(Cluster<Partner> cluster)
        {
            var bucket = GetBucket(cluster);
            if (!icons.TryGetValue(bucket, out BitmapDescriptor descriptor))
            {
                // The label shows the exact count below 10, else the bucket with a plus, e.g. 35
                // items give "20+"; the marker title keeps the exact count.
                var count = cluster.Items.Count < Buckets[0] ? cluster.Items.Count.ToString() : bucket.ToString() + "+";
                descriptor = BitmapDescriptorFactory.FromBitmap(clusterIconGenerator.MakeIcon(count));
                icons[bucket] = descriptor;
            }

            var markerOptions = new MarkerOptions()
                .SetIcon(descriptor)
                .SetPosition(cluster.Location.ToLatLng())
                .SetTitle(cluster.Items.Count.ToString());

            var marker = GoogleMap.AddMarker(markerOptions);
            // Add throws on a duplicate key; ClearMap empties the dictionary before each redraw.
            clusterMarkers.Add(marker.Id, cluster);
        }

        private void RenderPartnerMarker(IEnumerable<Partner> items)
        {
            items.ForEach(p =>
            {
                var markerOptions = new MarkerOptions().SetPosition(p.Location.ToLatLng());
                var marker = GoogleMap.AddMarker(markerOptions);
                itemMarkers.Add(marker.Id, p);
                markerItems.Add(p, marker);
            });

            // Runs after each single-partner marker is added, so the selected partner is
            // highlighted as soon as its marker exists.
            RenderCurrentPartner();
        }

        private int ConvertDipToPixels(float dips)
        {
            // Rounds to the nearest pixel, e.g. 33 dp at density 1.5 gives 49.5 + 0.5 = 50.
            return (int)(dips * this.Resources.DisplayMetrics.Density + 0.5f);
        }

        private void ZoomToCluster(Cluster<Partner> partnerCluster)
        {
            var positions = partnerCluster.Items.Select(i => i.Location);
            // Null bounds leave the camera unchanged; otherwise the camera fits all items with 100
            // dp padding.
            var bounds = positions.GetGeoBounds();
            if (bounds != null)
            {
                var cameraUpdate = CameraUpdateFactory.NewLatLngBounds(bounds.ToLatLngBounds(), ConvertDipToPixels(100f));
                GoogleMap.AnimateCamera(cameraUpdate);
            }
        }

        // Mark: Marker
        public bool OnMarkerClick(Marker marker)
        {
            if (itemMarkers.TryGetValue(marker.Id, out Partner partner))
            {
                onPartnerSelectListener?.OnPartnerSelected(partner);
            }
            else if (clusterMarkers.TryGetValue(marker.Id, out Cluster<Partner> cluster))
            {
                ZoomToCluster(cluster);
            }

            // Returning true consumes the click, so the map's default info window and centring do
            // not run.
            return true;
        }

        public void OnMapClick(LatLng point)
        {
            // Tapping the empty map deselects by passing null.
            onPartnerSelectListener?.OnPartnerSelected(null);
        }

        public void SetOnPartnerSelectListener(IOnPartnerSelectionListener listener)
        {
            onPartnerSelectListener = listener;
        }
    }
}
