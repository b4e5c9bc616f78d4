/*
 * Shows a list of up to 50 service partners nearest to a location, and lets a search view replace
 * that list with partners whose name contains the typed text. QueryPartner does the work. It
 * builds a box around Location, or the current device location, with a distance of 80. It then
 * asks the shared partner cache, sorts the results by distance and hands the rows to
 * ServicePartnerAdapter. OnResume wires the host activity as the selection listener and reloads.
 * The query field remembers the last applied name, so repeated submits and clearing the text
 * behave predictably.
 */
using System;
using System.Linq;
using Android.OS;
using Android.App;
using Android.Views;
using Android.Widget;
using norsaFen.Droid.Tools;
using Android.Support.V7.Widget;
using norsaFen.Shared;
using norsaFen.Shared.Geometry;

namespace norsaFen.Droid.Service
{
    public class SearchPartnerFragment : Fragment, global::Android.Support.V7.Widget.SearchView.IOnQueryTextListener
    {
        public GeoLocation Location { get; set; }

        private RecyclerView recyclerView;
        /// <summary>
        /// Created once in the constructor and kept across view recreation, so OnCreateView
        /// attaches the same adapter with its current rows each time.
        /// </summary>
        private readonly ServicePartnerAdapter servicePartnerAdapter;
        /// <summary>
        /// Name of the last search whose results were applied; null means the list shows
        /// location-based results.
        /// </summary>
        private string query = null;

        /// <summary>
        /// Passes the centre point; a null location makes QueryPartner fall back to
        /// GeoLocation.Current.
        /// </summary>
        public static SearchPartnerFragment NewInstance(GeoLocation location) => new SearchPartnerFragment { Location = location };
         
        public SearchPartnerFragment()
        {
            servicePartnerAdapter = new ServicePartnerAdapter();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_service_partner_search, container, false);

            recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerview);
            recyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
            recyclerView.AddItemDecoration(new SimpleDividerItemDecoration(Activity));
            recyclerView.SetAdapter(servicePartnerAdapter);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            // Selection is forwarded only when the host activity implements
            // IOnPartnerSelectionListener; otherwise tapping a row still sets SelectedPartner but
            // notifies no one.
            var listener = this.Activity as IOnPartnerSelectionListener;
            if (listener != null)
                servicePartnerAdapter.SetOnPartnerSelectionListener(listener);

            // Reloads without a name on every resume, so an earlier name search is not restored
            // and query becomes null once the load completes.
            QueryPartner();
        }

        /// <summary>
        /// Returns a box centred on location whose half-size is km converted to degrees, with the
        /// longitude span depending on latitude. A null location gives null, which QueryPartner
        /// treats as nothing to show.
        /// </summary>
        private GeoBounds CreateBoundsWithDistance(GeoLocation location, double km)
        {
            if (location == null)
                return null;

            var latDegrees = km.ToLatitudeDegrees();
            var lngDegrees = km.ToLongitudeDegrees(location.Latitude);

            var lat1 = location.Latitude + latDegrees;
            var lng1 = location.Longitude + lngDegrees;

            var lat2 = location.Latitude - latDegrees;
            var lng2 = location.Longitude - lngDegrees;

            // Out-of-range corners are replaced by map limits, e.g. a north edge of 90.3 becomes
            // 90 and a west edge of -180.4 becomes -180; the box is not wrapped across the
            // antimeridian.
            lat1 = (lat1 < -90) || (90 < lat1) ? 90 : lat1;
            lng1 = (lng1 < -180) || (180 < lng1) ? 180 : lng1;

            lat2 = (lat2 < -90) || (90 < lat2) ? -90 : lat2;
            lng2 = (lng2 < -180) || (180 < lng2) ? -180 : lng2;

            // The lower corner (lat2, lng2) is passed first and the upper corner (lat1, lng1)
            // second.
            return new GeoBounds(new GeoLocation(lat2, lng2), new GeoLocation(lat1, lng1));
        }

        private async void QueryPartner(string name = null)
        {
            var location = Location ?? GeoLocation.Current;
            var geoBounds = CreateBoundsWithDistance(location, 80);
            if (geoBounds == null)
                return;
            // The bounded search always runs, even when a name is given and its result is then
            // replaced.
            var partners = await Shared.PartnerCache.Instance.SearchAsync(geoBounds);
            if (!string.IsNullOrEmpty(name))
                partners = (await Shared.PartnerCache.Instance.SearchAsync()).Where(p => p.Name.ToLower().Contains(name.ToLower()));
            // Distances are measured from the same location used for the box, so distant name
            // matches sort last; only the 50 nearest are kept.
            var locatedPartners = partners.Select(p => new LocatedPartner { Id = p.Id, Name = p.Name, Address = p.FormattedAddress, Distance = p.Location.DistanceTo(location, 'K'), Partner = p }).OrderBy(l => l.Distance).Take(50).ToList();
            servicePartnerAdapter.SetPartner(locatedPartners);

            // Set only after the results are shown, so OnQueryTextSubmit compares against the last
            // completed search.
            this.query = name;
        }

        public bool OnQueryTextChange(string newText)
        {
            // Clearing the text reloads the location results only while a name search is applied;
            // typing alone triggers nothing.
            if (string.IsNullOrEmpty(newText) && !string.IsNullOrEmpty(query))
                QueryPartner(null);

            return true;
        }

        public bool OnQueryTextSubmit(string query)
        {
            // Submitting the same text again is ignored; returning true marks the event as
            // handled.
            if (this.query == query)
                return true;

            QueryPartner(query);

            return true;
        }
    }
}
