/*
 * Shows a map of partners with a sliding detail panel for Session.Current.Partner, including
 * street view, call, email and route actions. OnCreateView finds the views and wires the buttons,
 * which read the session partner at click time. It also hides the panel and starts async loading
 * of the map and the panorama. The fragment forwards lifecycle calls to ServicePartnerMapView and
 * the StreetViewPanoramaView. Between OnResume and OnDetach it gives the map the activity as
 * selection listener. RenderCurrentPartner re-reads the session partner to update both the panel
 * and the map highlight.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using norsaFen.Shared;
using norsaFen.Shared.Data;
using Com.Sothree.Slidinguppanel;
using Android.Runtime;
using Android.Support.Design.Widget;
using norsaFen.Droid.Tools;
using norsaFen.Shared.Geometry;
using norsaFen.Shared.Runtime;

namespace norsaFen.Droid.Service
{
    public class ServicePartnerFragment : Fragment, IOnStreetViewPanoramaReadyCallback, global::Android.Gms.Maps.StreetViewPanorama.IOnStreetViewPanoramaChangeListener
    {
        private ServicePartnerMapView mapView;

        private TextView nameTextView, addressTextView, infoView;
        private Button callButton, emailButton;
        private global::Android.Gms.Maps.StreetViewPanoramaView streetView;
        private global::Android.Gms.Maps.StreetViewPanorama panorama;
        private RatingBar rating;
        public SlidingUpPanelLayout slidingUpPanel;
        private FloatingActionButton routeButton;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_service_partner, container, false);

            slidingUpPanel = view.FindViewById<SlidingUpPanelLayout>(Resource.Id.slidingUpPanel);
            routeButton = view.FindViewById<FloatingActionButton>(Resource.Id.routeButton);

            mapView = view.FindViewById<ServicePartnerMapView>(Resource.Id.map);
            streetView = view.FindViewById<global::Android.Gms.Maps.StreetViewPanoramaView>(Resource.Id.streetview);
            nameTextView = view.FindViewById<TextView>(Resource.Id.partnerSelectionNameView);
            addressTextView = view.FindViewById<TextView>(Resource.Id.partnerSelectionAddressView);
            infoView = view.FindViewById<TextView>(Resource.Id.partnerSelectionInfoView);
            callButton = view.FindViewById<Button>(Resource.Id.partnerCallButton);
            emailButton = view.FindViewById<Button>(Resource.Id.partnerEmailButton);
            rating = view.FindViewById<RatingBar>(Resource.Id.partnerRating);
            // Ratings are never shown by this fragment.
            rating.Visibility = ViewStates.Gone;

            // Handlers read Session.Current.Partner when clicked, so they act on whichever partner
            // is selected then; RenderCurrentPartner hides each button when its field is empty.
            callButton.Click += (sender, e) =>  Context.StartCall(Session.Current.Partner.Phone);
            emailButton.Click += (sender, e) => Context.StartEmail(Session.Current.Partner.Email);

            SetupSlidingUpPanel();

            // Hidden until a partner is rendered.
            routeButton.Visibility = ViewStates.Gone;
            routeButton.Click += (sender, e) => 
            {
                // InvariantCulture keeps a dot as the decimal separator in the coordinates, and
                // the URI-encoded name is appended in parentheses.
                string google_maps = string.Format(System.Globalization.CultureInfo.InvariantCulture, "http://maps.google.com/maps?daddr={0},{1}({2})", Session.Current.Partner.Latitude, Session.Current.Partner.Longitude, Android.Net.Uri.Encode(Session.Current.Partner.Name));
                var intent = new Intent(Intent.ActionView,Android.Net.Uri.Parse(google_maps));
                StartActivity(intent);
            };

            // Each native view gets its own saved sub-bundle; on first creation savedInstanceState
            // is null, and so are these.
            var mapViewBundle = savedInstanceState?.GetBundle("mapView");
            mapView.OnCreate(mapViewBundle);
            // The map view is its own IOnMapReadyCallback, while the panorama reports to this
            // fragment.
            mapView.GetMapAsync(mapView);
            var streetViewBundle = savedInstanceState?.GetBundle("streetViewBundle");
            streetView.OnCreate(streetViewBundle);
            streetView.GetStreetViewPanoramaAsync(this);

            // Runs before the map and panorama are ready, so it fills the panel now; OnMapReady
            // and OnStreetViewPanoramaReady apply the highlight and position later.
            RenderCurrentPartner();

            return view;
        }

		public override void OnPause()
		{
			// A failure while pausing the native views is logged by its message only, and
			// base.OnPause still runs.
			try
			{
				mapView?.OnPause();
                streetView?.OnPause();
			}
			catch (Exception ex)
			{
				ApplicationLog.Track(ex.Message);
			}

			base.OnPause();
		}

		public override void OnResume()
		{
            base.OnResume();
			mapView.OnResume();
            streetView.OnResume();

            var listener = this.Activity as IOnPartnerSelectionListener;
            if (listener != null)
            {
                // Paired with OnDetach, which clears the listener so map taps stop reaching the
                // activity.
                mapView.SetOnPartnerSelectListener(listener);
            }
		}

        public override void OnDetach()
        {
            base.OnDetach();

            mapView?.SetOnPartnerSelectListener(null);
        }

		public override void OnDestroy()
		{
			// The native views are destroyed before the base call.
			mapView?.OnDestroy();
			streetView?.OnDestroy();
			base.OnDestroy();
		}

        public GeoLocation Location
        {
            // Current camera centre; GoogleMap is null until OnMapReady, so this needs the map to
            // be ready.
            get => mapView.GoogleMap.CameraPosition.Target.ToGeoLocation(); 
        }

        public void Refresh()
        {
            mapView.Refresh();
        }

        public void Clear()
        {
            mapView.ClearMap();
        }

        private void SetupSlidingUpPanel()
        {
            slidingUpPanel.SetParallaxOffset(100);
            // The panel starts hidden, and only RenderCurrentPartner shows it, in collapsed state.
            slidingUpPanel.SetPanelState(SlidingUpPanelLayout.PanelState.Hidden);
            slidingUpPanel.AnchorPoint = 0.7f;

            // Fades the route button fully in or out by slide offset, e.g. 0.5 shows it, while
            // 0.85 or -0.2 hides it.
            slidingUpPanel.PanelSlide += (obj, e) =>
            {
                // not a realy alpha based scale, because we cannot animate before the panel has been opened for the first time
                // center seems to be -0.09
                // fully opended 0.8 (between is not linear!)
                // never fully closed
                if (e.P1 < -0.1f || e.P1 > 0.8f)
                    routeButton.Alpha = 0f;
                else
                    routeButton.Alpha = 1f;
            };
        }

        public void RenderCurrentPartner()
        {
            // With no partner the panel is hidden if needed, and the map still re-renders so the
            // previous highlight and circle are removed.
            if (Session.Current.Partner == null)
            {
                if (slidingUpPanel.GetPanelState() != SlidingUpPanelLayout.PanelState.Hidden)
                {
                    slidingUpPanel.SetPanelState(SlidingUpPanelLayout.PanelState.Hidden);
                    routeButton.Visibility = ViewStates.Gone;
                }
                mapView.RenderCurrentPartner();

                return;
            }

            mapView.RenderCurrentPartner();

            var p = Session.Current.Partner;
            nameTextView.Text = p.Name;
            addressTextView.Text = p.FormattedAddress;
            // The info line appears only for a positive pickup/return radius, the same condition
            // under which the map draws a circle.
            if (p.PickupReturnRadius > 0)
            {
                infoView.Visibility = ViewStates.Visible;
                infoView.Text = p.GetInfoText();
            }
            else
                infoView.Visibility = ViewStates.Gone;

            callButton.Visibility = string.IsNullOrEmpty(p.Phone) ? ViewStates.Gone : ViewStates.Visible;
            emailButton.Visibility = string.IsNullOrEmpty(p.Email) ? ViewStates.Gone : ViewStates.Visible;

            // The panorama is null until OnStreetViewPanoramaReady, which then sets the position
            // itself.
            panorama?.SetPosition(p.GetLatLng());

            routeButton.Visibility = ViewStates.Visible;
            // Collapsed makes the panel visible again after the hidden state.
            slidingUpPanel.SetPanelState(SlidingUpPanelLayout.PanelState.Collapsed);
        }

        public void OnStreetViewPanoramaReady(global::Android.Gms.Maps.StreetViewPanorama panorama)
        {
            this.panorama = panorama;
            // Change events drive the visibility of the street view.
            panorama.SetOnStreetViewPanoramaChangeListener(this);
            if (Session.Current.Partner != null)
                panorama.SetPosition(Session.Current.Partner.GetLatLng());
        }

        public void OnStreetViewPanoramaChange(global::Android.Gms.Maps.Model.StreetViewPanoramaLocation location)
        {
            // A null location means no panorama exists at that position; Invisible keeps the
            // view's space in the layout.
            streetView.Visibility = location == null ? ViewStates.Invisible : ViewStates.Visible;
        }
    }
}
