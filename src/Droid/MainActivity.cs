using System.Linq;
using Android.App;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Java.Util;
using norsaFen.Droid.Preferences;
using norsaFen.Droid.Service;
using norsaFen.Shared;
using norsaFen.Shared.Data;
using norsaFen.Shared.Geometry;
using norsaFen.Shared.Runtime;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace norsaFen.Droid
{
	/// <summary>
	/// The home screen: partners of one category on the map and, nearest first, in a list the
	/// search view filters by name. The options menu chooses the category; the brands come from
	/// the preferences.
	/// </summary>
	[Activity(Label = "@string/title_partner_search")]
	public class MainActivity : BaseActivity, IOnPartnerSelectionListener, SearchView.IOnQueryTextListener
	{
		private ServicePartnerFragment servicePartnerFragment;
		private SearchPartnerFragment searchPartnerFragment;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// The filter is set before the layout creates the fragments, which ask the cache for
			// partners.
			SetFilter(PartnerCache.Instance.CategoryId);
			SetContentView(Resource.Layout.main);

			SetSupportActionBar(FindViewById<Toolbar>(Resource.Id.main_toolbar));
			servicePartnerFragment = FragmentManager.FindFragmentById<ServicePartnerFragment>(Resource.Id.service_partner_fragment);
			searchPartnerFragment = FragmentManager.FindFragmentById<SearchPartnerFragment>(Resource.Id.search_partner_fragment);
			// Without a device location the list is centred where the map opens.
			if (GeoLocation.Current == null)
				searchPartnerFragment.Location = GeoLocation.RalnedorHamburg;
			FindViewById<SearchView>(Resource.Id.search_view).SetOnQueryTextListener(this);
		}

		/// <summary>
		/// The list searches around the map's centre.
		/// </summary>
		public bool OnQueryTextChange(string newText)
		{
			searchPartnerFragment.Location = servicePartnerFragment.Location;
			return searchPartnerFragment.OnQueryTextChange(newText);
		}

		public bool OnQueryTextSubmit(string query)
		{
			searchPartnerFragment.Location = servicePartnerFragment.Location;
			return searchPartnerFragment.OnQueryTextSubmit(query);
		}

		/// <summary>
		/// Brands chosen in the preferences meanwhile take effect when the screen comes back.
		/// </summary>
		protected override void OnResume()
		{
			base.OnResume();
			if (SetFilter(PartnerCache.Instance.CategoryId))
				Reload();
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			var german = Locale.Default.Language == "de";
			Store.Instance.Categories?.ForEach(c => menu.Add(0, c.Id, 0, german ? c.NameDe : c.NameEn));
			return true;
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (Store.Instance.Categories?.Any(c => c.Id == item.ItemId) != true)
				return base.OnOptionsItemSelected(item);

			if (SetFilter(item.ItemId))
			{
				// The chosen partner belongs to the old category.
				OnPartnerSelected(null);
				Reload();
			}
			return true;
		}

		public void OnPartnerSelected(Partner partner)
		{
			Session.Current.Partner = partner;
			servicePartnerFragment.RenderCurrentPartner();
		}

		/// <summary>
		/// Sets the cache to the category and its brands from the preferences (none: every brand).
		/// Returns whether it changed.
		/// </summary>
		private bool SetFilter(int categoryId)
		{
			var cache = PartnerCache.Instance;
			var brands = new RalnedorPreferences(this).GetBrand(categoryId);
			if (cache.BrandId != null && cache.CategoryId == categoryId && cache.BrandId.SequenceEqual(brands))
				return false;

			cache.CategoryId = categoryId;
			cache.BrandId = brands;
			return true;
		}

		/// <summary>
		/// Map and list search again, the list around the map's centre; the list's resume path
		/// runs its query.
		/// </summary>
		private void Reload()
		{
			searchPartnerFragment.Location = servicePartnerFragment.Location;
			servicePartnerFragment.Refresh();
			searchPartnerFragment.OnResume();
		}
	}
}
