/*
 * Shows a scrollable list of contact cards built from the current session. OnCreate sets up the
 * toolbar and up navigation, then builds the entry list once through CreateInfoList. It hands that
 * list to ContactAdapter and attaches ContactCardTouchListener, which handles taps on the cards.
 * Entries come from string resources plus the profile's agent data. Some entries appear only when
 * the session's activated features and the profile's client id allow them.
 */
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using norsaFen.Shared.Runtime;

namespace norsaFen.Droid.Contact
{
    /// <summary>
    /// ParentActivity lets the toolbar's up arrow, enabled in OnCreate, return to MainActivity.
    /// </summary>
    [Activity(Label = "@string/menu_contact", ParentActivity = typeof(MainActivity))]
    public class ContactActivity : AppCompatActivity
    {
        private RecyclerView recyclerView;
        private ContactAdapter contactAdapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // SetContentView must run before any FindViewById, or the toolbar and list lookups
            // return null.
            SetContentView(Resource.Layout.ContactView);
            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            // The list is built only here, so later session or feature changes do not show until
            // the activity is created again.
            contactAdapter = new ContactAdapter(CreateInfoList(), this);
            recyclerView = FindViewById<RecyclerView>(Resource.Id.contactRecyclerView);
            // LinearLayoutManager lays the cards out as a vertical list.
            recyclerView.SetLayoutManager(new LinearLayoutManager(this));

            recyclerView.SetAdapter(contactAdapter);
            // The listener gets this activity as its context so it can build dialogs and start
            // calls.
            recyclerView.AddOnItemTouchListener(new ContactCardTouchListener(this));
        }

        /// <summary>
        /// Builds the entries in display order. Optional entries are skipped rather than left
        /// blank, so card positions shift with the session.
        /// </summary>
        private IList<ContactInfo> CreateInfoList()
        {
            var session = Session.Current;
            IList<ContactInfo> contactInfoList = new List<ContactInfo>();

            // A null profile gives a null ClientId, and null != 357 is true. Without a profile
            // these flags therefore depend only on the activated features. For example, no profile
            // and DamageService active gives true.
            bool showDamageServicePhone = (session.Profile?.ClientId != 357 && Session.Current.ActivatedFeatures.Contains(Feature.DamageService)) ||
                                            (session.Profile?.ClientId != 357 && Session.Current.ActivatedFeatures.Contains(Feature.DamageService));
            // Uses the same test as the damage service flag, so the service booker card appears
            // exactly when the damage service card does.
            bool showServicebookerPhone = (session.Profile?.ClientId != 357 && Session.Current.ActivatedFeatures.Contains(Feature.DamageService)) ||
                                        (session.Profile?.ClientId != 357 && Session.Current.ActivatedFeatures.Contains(Feature.DamageService));
            bool showMobilityPhone = (session.Profile?.ClientId != 357 && Session.Current.ActivatedFeatures.Contains(Feature.MobilityService));

            // The agent card comes first and only when an agent name is set; its phone and mail
            // are taken as they are and may be null or empty.
            if (session.Profile != null && !string.IsNullOrEmpty(session.Profile.CustomerServiceAgentName))
            {
                contactInfoList.Add(new ContactInfo
                {
                    Title = session.Profile.CustomerServiceAgentName,
                    SubTitle = GetString(Resource.String.contact_customer_service_agent),
                    Phone = session.Profile.CustomerServiceAgentPhone,
                    Email = session.Profile.CustomerServiceAgentMail
                });
            }

            // Unit management, customer care and the emergency number are added unconditionally,
            // so the list always has at least three entries.
            contactInfoList.Add(new ContactInfo
            {
                Title = GetString(Resource.String.contact_unit_management),
                SubTitle = GetString(Resource.String.contact_address),
                Phone = GetString(Resource.String.contact_unit_management_tel),
                Email = GetString(Resource.String.contact_unit_management_mail)
            });

            if (showDamageServicePhone)
            {
                contactInfoList.Add(new ContactInfo
                {
                    Title = GetString(Resource.String.contact_damage_service),
                    SubTitle = GetString(Resource.String.contact_damage_service_description),
                    Phone = GetString(Resource.String.contact_damage_service_tel)
                });
            }

            if (showServicebookerPhone)
            {
                contactInfoList.Add(new ContactInfo
                {
                    Title = GetString(Resource.String.contact_service_booker),
                    SubTitle = GetString(Resource.String.contact_service_booker_hours),
                    Phone = GetString(Resource.String.contact_service_booker_tel)
                });
            }

            if (showMobilityPhone)
            {
                contactInfoList.Add(new ContactInfo
                {
                    Title = GetString(Resource.String.contact_mobility_service),
                    SubTitle = GetString(Resource.String.contact_mobility_service_hours),
                    Phone = GetString(Resource.String.contact_mobility_service_tel),
                    Email = GetString(Resource.String.contact_mobility_service_mail)
                });
            }

            contactInfoList.Add(new ContactInfo
            {
                Title = GetString(Resource.String.customer_care_title),
                SubTitle = GetString(Resource.String.customer_care_subtitle),
                Phone = GetString(Resource.String.customer_care_tel)
            });

            contactInfoList.Add(new ContactInfo
            {
                Title = GetString(Resource.String.contact_emergency_number),
                SubTitle = GetString(Resource.String.contact_emergency_number_hours),
                Phone = GetString(Resource.String.contact_emergency_number_tel)
            });

            return contactInfoList;
        }
    }
}
