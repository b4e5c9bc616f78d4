/*
 * Lists the events of the session's current vehicle in a RecyclerView, using a
 * MyVehicleEventAdapter created with no arguments. If the launching Intent carries a true
 * "refreshProfile" extra, a profile refresh starts without being awaited. The list then follows
 * the session through OnProfileChanged, which attaches a new adapter whenever the current vehicle
 * id no longer matches the adapter's. On every resume the activity selects its own menu entry and
 * hides the entries for features that the session has not activated.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Widget;
using norsaFen.Shared;
using norsaFen.Shared.Runtime;
using Android.Support.V4.Widget;
using Android.Views;
using System;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace norsaFen.Droid
{
    [Activity(Label = "@string/menu_my_vehicle", ParentActivity = typeof(MainActivity))]
    public class MyVehicleActivity : BaseActivity, SwipeRefreshLayout.IOnRefreshListener
    {
        private SwipeRefreshLayout swipeRefreshLayout;
        private RecyclerView recyclerView;

        /// <summary>
        /// Replaced rather than updated on a vehicle change, so this field always points at the
        /// adapter currently attached to the list.
        /// </summary>
        private MyVehicleEventAdapter eventAdapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView (Resource.Layout.MyVehicle);

			Toolbar toolbar = FindViewById<Toolbar>(Resource.Id.my_vehicle_toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            //we have created a vehicle and we need to refresh the session data; the screen follows
            //through ProfileChanged instead of blocking the UI thread on the request
            if (Intent.Extras != null && Intent.Extras.GetBoolean("refreshProfile", false) )
                _ = Session.Current.RefreshProfileAsync();

            eventAdapter = new MyVehicleEventAdapter();

            recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);
            recyclerView.SetLayoutManager(new LinearLayoutManager(this));
            recyclerView.SetAdapter(eventAdapter);
        }

		protected override void OnResume()
        {
            base.OnResume();

            SelectMenuItem(Resource.Id.menu_my_vehicle);
            // These checks only hide entries; nothing here makes an entry visible again, so each
            // one is re-evaluated on every resume.
            if (!Session.Current.ActivatedFeatures.Contains(Feature.VehicleUsage))
                SetMenuItemVisible(Resource.Id.menu_my_vehicle_usage, false);

            if (!Session.Current.ActivatedFeatures.Contains(Feature.DamageService))
                SetMenuItemVisible(Resource.Id.menu_my_damages, false);

            if (!Session.Current.ActivatedFeatures.Contains(Feature.MobilityService))
                SetMenuItemVisible(Resource.Id.menu_roadside_assistance, false);
        }

        /// <summary>
        /// A vehicle chosen in the drawer gets its own events listed (and synced).
        /// </summary>
        protected override void OnProfileChanged(object sender, EventArgs args)
        {
            base.OnProfileChanged(sender, args);
            // The adapter swap touches views, so it runs on the UI thread, because the event can
            // arrive from the asynchronous profile refresh.
            RunOnUiThread(() =>
            {
                // The adapter is rebuilt only when its vehicle differs from the session's, for
                // example after another vehicle is picked; if the id is unchanged, the existing
                // list stays.
                if (eventAdapter.VehicleId != Session.Current.CurrentVehicleId)
                    recyclerView.SetAdapter(eventAdapter = new MyVehicleEventAdapter());
            });
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.vehicle_menu, menu);
            return true;
        }

        /// <summary>
        /// Clears the refresh indicator straight away and starts no reload.
        /// </summary>
        public void OnRefresh()
        {
            swipeRefreshLayout.Refreshing = false;
        }
    }
}
