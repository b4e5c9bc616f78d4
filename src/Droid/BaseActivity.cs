/*
 * Base activity for the app's drawer screens. On creation it closes when Google Play services are
 * missing and the user cannot fix that. Afterwards it sends the user to the terms-of-use or login
 * screen when the session needs it; otherwise it wires up the navigation drawer and its header.
 * OnResume and OnPause attach and detach the session and click handlers, so they only run while
 * the screen is active. The drawer menu also serves as a vehicle picker, and isSelectingVehicle
 * decides whether the next menu tap picks a vehicle or navigates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.Gms.Common;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Java.Util;
using norsaFen.Droid.Contact;
using norsaFen.Droid.Preferences;
using norsaFen.Shared;
using norsaFen.Shared.Data;
using static norsaFen.Shared.Data.Database;
using norsaFen.Shared.Runtime;
using Object = Java.Lang.Object;

namespace norsaFen.Droid
{
	/// <summary>
	/// Registers itself as the NavigationView listener in SetupNavigationDrawer, so every drawer
	/// tap arrives in OnNavigationItemSelected.
	/// </summary>
	public class BaseActivity : RalnedorActivity, NavigationView.IOnNavigationItemSelectedListener
	{
		private DrawerLayout drawerLayout;
		private NavigationView navigationView;
		private ActionBarDrawerToggle drawerToggle;
		private TextView profileNameTextView;
		private TextView vehicleLabelTextView;
		private TextView customerAgentNameTextView;

		private ImageView customerAgentPhoto;
		private ImageView vehicleSpinnerImageView;

		/// <summary>
		/// True while the drawer menu lists vehicles instead of navigation entries. SelectVehicle
		/// sets it; a second tap on the vehicle label or picking a vehicle clears it.
		/// </summary>
		private bool isSelectingVehicle;
		/// <summary>
		/// Set once the agent photo has been resolved, so the drawable lookup runs once per
		/// activity instance rather than on every profile change.
		/// </summary>
		private bool isInit;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			var availability = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
			// Only an unresolvable error finishes the activity; a resolvable one lets it carry on,
			// and no resolution dialog is shown here.
			if (availability != ConnectionResult.Success && !GoogleApiAvailability.Instance.IsUserResolvableError(availability))
				Finish();
		}

		protected override void OnPostCreate(Bundle savedInstanceState)
		{
			base.OnPostCreate(savedInstanceState);
			// Terms are checked before session validity, so terms come first even with a valid
			// session. Each redirect returns before drawer setup because the activity is
			// finishing.
			if (!Session.Current.HasTermsOfUsageBeenAccepted)
			{
				StartActivity(typeof(TermsOfUsageActivity));
				Finish();
				return;
			}

			if (!Session.Current.IsValid)
			{
				StartActivity(typeof(LoginActivity));
				Finish();
				return;
			}
			SetupNavigationDrawer();
			// navigationView is null when the layout has no drawer. In a demo session the login
			// entry is retitled and the change-vehicle entry is hidden.
			if (Session.Current.IsDemo && navigationView != null)
			{
				var item = navigationView.Menu.FindItem(Resource.Id.nav_login);

				item.SetTitle(Resources.GetString(Resource.String.title_login_demo));
				navigationView.Menu.FindItem(Resource.Id.nav_changeVehicle).SetVisible(false);
			}

			ActionBar?.SetDisplayHomeAsUpEnabled(true);
		}

		void SetupNavigationDrawer()
		{
			drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
			// Layouts without drawer_layout skip all setup, so every header field stays null; the
			// null checks in OnResume and SetVehicleText rely on that. SelectMenuItem and
			// SetMenuItemVisible assume a drawer.
			if (drawerLayout == null)
				return;
			
			drawerToggle = new ActionBarDrawerToggle(this, drawerLayout, Resource.String.drawer_open, Resource.String.drawer_close) { DrawerIndicatorEnabled = true };
			drawerLayout.SetDrawerListener(drawerToggle);

			navigationView = FindViewById<NavigationView>(Resource.Id.nav_view);
			navigationView.SetNavigationItemSelectedListener(this);

			var header = navigationView.GetHeaderView(0);
			customerAgentNameTextView = header.FindViewById<TextView>(Resource.Id.customer_agent_name_textview);
			customerAgentPhoto = header.FindViewById<ImageView>(Resource.Id.customer_agent_photo);

			profileNameTextView = header.FindViewById<TextView>(Resource.Id.profile_name_textview);
			vehicleLabelTextView = header.FindViewById<TextView>(Resource.Id.vehicle_name_textview);
			vehicleSpinnerImageView = header.FindViewById<ImageView>(Resource.Id.vehicle_spinner);

			// Called after the listener is attached, so the hamburger indicator matches the
			// drawer's current open state.
			drawerToggle.SyncState();
		}

		protected override void OnResume()
		{
			base.OnResume();
			if (vehicleSpinnerImageView != null)
				vehicleSpinnerImageView.Visibility = Session.Current.Vehicles.Count() <= 1 ? ViewStates.Gone : ViewStates.Visible;
			SetVehicleText();

			// Each resume adds exactly one handler and each pause removes it, so handlers never
			// pile up across resume cycles.
			Session.Current.ProfileChanged += OnProfileChanged;
			vehicleSpinnerImageView?.Click += SelectVehicle;
			vehicleLabelTextView?.Click += SelectVehicle;
		}

		protected override void OnPause()
		{
			base.OnPause();

			Session.Current.ProfileChanged -= OnProfileChanged;
			vehicleSpinnerImageView?.Click -= SelectVehicle;
			vehicleLabelTextView?.Click -= SelectVehicle;
		}

		/// <summary>
		/// Subclasses may override this. SetVehicleText is posted to the UI thread because it
		/// writes to views and the event's thread is not fixed here.
		/// </summary>
		protected virtual void OnProfileChanged(object sender, EventArgs args)
		{
			if (!Session.Current.IsValid)
			{
				StartActivity(typeof(LoginActivity));
				Finish();
				return;
			}

			RunOnUiThread(SetVehicleText);
		}

		protected void SelectMenuItem(int itemId)
		{
			// FindItem returns null when the id is absent, for example while the vehicle list has
			// replaced the menu, and the null-conditional then does nothing.
			navigationView.Menu.FindItem(itemId)?.SetChecked(true);
		}

		protected void SetMenuItemVisible(int itemId, bool visible)
		{
			navigationView.Menu.FindItem(itemId)?.SetVisible(visible);
		}

		/// <summary>
		/// Toggles the picker. With three vehicles, the first tap clears the menu and adds three
		/// items in group 1 with order 1, each using the vehicle Id as item id; the second tap
		/// restores the normal menu.
		/// </summary>
		void SelectVehicle(object sender, EventArgs e)
		{
			if (Session.Current.Vehicles.Count() <= 1)
				return;

			if (isSelectingVehicle)
			{
				RestoreMenuItems();
				isSelectingVehicle = false;
				SetVehicleText();
				return;
			}
			isSelectingVehicle = true;
			// Runs before the menu swap so the chevron flips to up once isSelectingVehicle is
			// true.
			SetVehicleText();
			navigationView.Menu.Clear();
			Session.Current.Vehicles.ForEach(v => navigationView.Menu.Add(1, (int)v.Id, 1, v.GetLabel()));
		}

		public override void OnConfigurationChanged(Configuration newConfig)
		{
			base.OnConfigurationChanged(newConfig);
			drawerToggle?.OnConfigurationChanged(newConfig);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (drawerToggle?.OnOptionsItemSelected(item) == true)
				return true;

			return base.OnOptionsItemSelected(item);
		}

		/// <summary>
		/// Fills the drawer header from the session. Profile and vehicle text are blanked when
		/// there is no profile or the session is a demo. A layout without a drawer has no header.
		/// </summary>
		private void SetVehicleText()
		{
			if (profileNameTextView == null)
				return;
			if (Session.Current.Profile == null || Session.Current.IsDemo)
			{
				profileNameTextView.Text = string.Empty;
				vehicleLabelTextView.Text = string.Empty;
				return;
			}
			// Any null reference in this block is reported to ApplicationLog instead of
			// propagating. Fields assigned before the failure keep their new text.
			try
			{
				var vehicle = Session.Current.CurrentVehicle;
				profileNameTextView.Text = Session.Current.Profile.Name;
				vehicleLabelTextView.Text = vehicle.GetLabel();
				customerAgentNameTextView.Text = Session.Current.Profile.CustomerServiceAgentName;
				if (!isInit)
				{
					var photo = Resource.Drawable.profile;
					try
					{
						// Derives a drawable name from the agent name by lowercasing, stripping
						// spaces and hyphens, and spelling umlauts as two letters; "Ann Lee-Mö"
						// becomes "annleemoe".
						var resString = this.customerAgentNameTextView.Text.ToLower().Replace(" ", "").Replace("-", "")
							.Replace("ö", "oe")
							.Replace("ü", "ue")
							.Replace("ä", "ae");

						// HACK because in case of null here crash!
						photo = this.Resources.GetIdentifier(resString, "drawable", this.PackageName);
						// GetIdentifier yields 0 when no drawable has that name, so the generic
						// profile image is used.
						if (photo == 0)
						{
							photo = Resource.Drawable.profile;
						}
					}
					catch
					{
						// Do nothing
					}
					// Set even after a fallback, so a later change of agent name does not reload
					// the photo.
					isInit = true;
					this.customerAgentPhoto.SetImageResource(photo);
				}
				
				// The chevron points up while the vehicle list is shown and down otherwise; with
				// one vehicle the spinner is hidden and left untouched.
				if (Session.Current.Vehicles.Count() > 1)
					vehicleSpinnerImageView.SetImageResource(isSelectingVehicle ? Resource.Drawable.icon_chevron_up : Resource.Drawable.icon_chevron_down);
			}
			catch (NullReferenceException ex)
			{
				ApplicationLog.Report(ex);
			}
		}

		private void RestoreMenuItems()
		{
			navigationView.Menu.Clear();
			// Inflating main_navigation into the cleared menu brings back the full navigation
			// entries after the vehicle list.
			new MenuInflater(ApplicationContext).Inflate(Resource.Menu.main_navigation, navigationView.Menu);
		}

		public bool OnNavigationItemSelected(IMenuItem menuItem)
		{
			if (isSelectingVehicle)
			{
				isSelectingVehicle = false;
				// The item id is the vehicle Id assigned in SelectVehicle, so it maps straight
				// back to CurrentVehicleId.
				Session.Current.CurrentVehicleId = menuItem.ItemId;
				var vehicle = Session.Current.CurrentVehicle;
				if (vehicle?.VehicleType != null)
				{
					// Only runs when the new vehicle has a VehicleType; otherwise the brand
					// preference is left unchanged.
					var preferences = new RalnedorPreferences(this);
					// Stores the chosen vehicle's make as the brand preference for workshops.
					preferences.SetBrand(Category.IdWorkshop, new List<string> { vehicle.VehicleType.Make });
				}
				RestoreMenuItems();
				return true;
			}

			if (menuItem.ItemId == Resource.Id.nav_login)
			{
				// A real session asks for confirmation before logging out; a demo session goes
				// straight to login without calling LogoutAsync.
				if (!Session.Current.IsDemo)
				{
					var alert = new Android.App.AlertDialog.Builder(this);
					alert.SetTitle(Resources.GetString(Resource.String.title_login));

					alert.SetMessage(Resources.GetString(Resource.String.message_logout));
					alert.SetPositiveButton(Resources.GetString(Resource.String.title_login), (senderAlert, args) =>
					{
						// The continuation is scheduled on the captured UI context because it
						// starts an activity and finishes this one.
						Session.Current.LogoutAsync().ContinueWith(t =>
						{
							var intent = new Intent(this, typeof(LoginActivity));
							// ClearTask with NewTask empties the back stack, so the user cannot
							// navigate back into the logged-out screens.
							intent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
							StartActivity(intent);
							Finish();
						}, TaskScheduler.FromCurrentSynchronizationContext());
					});

					alert.SetNegativeButton(Resources.GetString(Resource.String.action_cancel), (sender, e) => { });
					alert.Create().Show();
				}
				else
				{
					var intent = new Intent(this, typeof(LoginActivity));
					intent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
					StartActivity(intent);
					Finish();
				}
				return true;
			}

			// Closed before every remaining branch, so the drawer is shut when the user returns
			// from the launched screen.
			drawerLayout.CloseDrawer((int)GravityFlags.Left);

			if (menuItem.ItemId == Resource.Id.nav_preferences)
			{
				StartActivity(typeof(Preferences.RalnedorPreferencesActivity));
				return true;
			}

			if (menuItem.ItemId == Resource.Id.nav_servicedetails)
			{
				// German locales get the plain file; every other language gets the _en variant.
				var lang = Locale.Default.Language == "de" ? "MobilityServices.html" : "MobilityServices_en.html";
				// Content is Header.html, the language file and Footer.html joined in that order,
				// with the client id added from the profile, or null when there is no profile.
				var content = new ResourceHelper("norsaFen.Droid.Content.").AddClientId(Session.Current.Profile?.ClientId).AddFile("Header.html")
																 .AddFile(lang)
																 .AddFile("Footer.html").Content;
				var intent = new InfoActivityIntentBuilder(this)
.SetTitle(Resources.GetString(Resource.String.nav_header_services))
																  .SetHtmlFile(content)
																  .SetTelefon(Resources.GetString(Resource.String.serviceDetailsHotline))
																  .SetImageResourceId(Resource.Drawable.icon_details)
																  .Build();
				StartActivity(intent);
				return true;
			}

			if (menuItem.ItemId == Resource.Id.nav_damageservice)
			{
				var lang = Locale.Default.Language == "de" ? "DamageServices.html" : "DamageServices_en.html";
				var content = new ResourceHelper("norsaFen.Droid.Content.").AddClientId(Session.Current.Profile?.ClientId).AddFile("Header.html")
																 .AddFile(lang)
																 .AddFile("Footer.html").Content;
				var intent = new InfoActivityIntentBuilder(this)
															  .SetTitle(Resources.GetString(Resource.String.nav_header_damageservice_title))
															  .SetHtmlFile(content)
															  .SetTelefon(Resources.GetString(Resource.String.title_fragment_call_damage_hotline))
															  .SetImageResourceId(Resource.Drawable.icon_scratch)
															  .Build();
				StartActivity(intent);
				return true;
			}

			if (menuItem.ItemId == Resource.Id.nav_vehicle_usage)
			{
				var lang = Locale.Default.Language == "de" ? "VehicleUsage.html" : "VehicleUsage_en.html";
				var content = new ResourceHelper("norsaFen.Droid.Content.").AddClientId(Session.Current.Profile?.ClientId).AddFile("Header.html")
																 .AddFile(lang)
																 .AddFile("Footer.html").Content;
				var hinweise = norsaFen.Shared.Extensions.RenderServiceFreigaben(Locale.Default.Language);
				// The <Hinweise/> placeholder in the loaded page is swapped for the markup
				// RenderServiceFreigaben builds for the current language.
				content = content.Replace("<Hinweise/>", hinweise);
				var intent = new InfoActivityIntentBuilder(this)
																  .SetTitle(Resources.GetString(Resource.String.nav_header_servicedetail))
																  .SetHtmlFile(content)
																  .SetImageResourceId(Resource.Drawable.icon_car_large)
																  .Build();
				StartActivity(intent);
				return true;
			}

			if (menuItem.ItemId == Resource.Id.nav_imprint)
			{
				var lang = Locale.Default.Language == "de" ? "imprint.html" : "imprint_en.html";
				var content = new ResourceHelper("norsaFen.Droid.Content.").AddClientId(Session.Current.Profile?.ClientId).AddFile("Header.html")
																 .AddFile(lang)
																 .AddFile("Footer.html").Content;

				// Waits synchronously for exportdate from the meta table, then puts it in place of
				// %DatabaseTimestamp% in the imprint page.
				var timeStamp = MainDb.ExecuteScalarAsync<string>("Select exportdate from meta;").GetAwaiter().GetResult();

				content = content.Replace("%DatabaseTimestamp%", timeStamp);

				var intent = new InfoActivityIntentBuilder(this)
																  .SetTitle(Resources.GetString(Resource.String.nav_header_imprint))
																  .SetHtmlFile(content)
																  .SetImageResourceId(Resource.Drawable.icon_details)
																  .Build();
				StartActivity(intent);
				return true;
			}

			if (menuItem.ItemId == Resource.Id.nav_send_feedback)
			{
				var manufacturer = Build.Manufacturer;
				var phoneModel = Build.Model;
				var currentOSVersion = Build.VERSION.Release;
				var sdk = Build.VERSION.Sdk;

				// Builds a device line such as "Maker Model - Android 9 (SDK 28)" for the feedback
				// body.
				var combinedModel = manufacturer + " " + phoneModel + " - Android " + currentOSVersion + " (SDK " + sdk + ")";
				var info = PackageManager.GetPackageInfo(PackageName, 0);
				var versionNumber = info.VersionName + " (" + info.VersionCode + ")";

				var intent = new Intent(Intent.ActionSend);
				intent.PutExtra(Intent.ExtraEmail, new[] { "feedback@fleetservice.example" });
				intent.PutExtra(Intent.ExtraSubject, "RALNEDOR-UX - Android App Feedback");
				intent.PutExtra(Intent.ExtraText, Resources.GetString(Resource.String.settings_my_feedback) + System.Environment.NewLine + System.Environment.NewLine
														+ "App Version: " + versionNumber + System.Environment.NewLine
														+ "Phone: " + combinedModel + System.Environment.NewLine + System.Environment.NewLine);
				// This MIME type limits the chooser to email apps.
				intent.SetType("message/rfc822");
				StartActivity(intent);
				return true;
			}

			// menu_my_vehicle is the vehicle screen's own entry (it selects it); a demo session, which
			// hides nav_changeVehicle, reaches the screen through it.
			if (menuItem.ItemId == Resource.Id.nav_changeVehicle || menuItem.ItemId == Resource.Id.menu_my_vehicle)
			{
				// Already on the vehicle screen, so no second instance is started.
				if (this is MyVehicleActivity)
					return true;
				StartActivity(typeof(MyVehicleActivity));
				return true;
			}

			if (menuItem.ItemId == Resource.Id.nav_contact)
			{
				StartActivity(typeof(ContactActivity));
				return true;
			}

			if (menuItem.ItemId == Resource.Id.nav_cost_center)
			{
				// Already on the main screen, so no second instance is started.
				if (this is MainActivity)
					return true;
				StartActivity(typeof(MainActivity));
				return true;
			}


			// Any other item is just marked checked, and the drawers are closed.
			menuItem.SetChecked(true);

			drawerLayout.CloseDrawers();

			return true;
		}
	}
}
