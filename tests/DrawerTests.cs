/*
 * Exercises the home screen's drawer on the Android host: the header with profile, agent and
 * vehicle choice, the info pages, calling and links, contacts, feedback and logout. Each test logs
 * in on a new home folder through AppFixture.LoggedIn. Some tests then call StartApp again on the
 * same folder to see what was stored. Screen text, dialogs and the intents the app sends are read
 * from the host's dump.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using norsaFen.Droid;
using norsaFen.Shared.Runtime;
using Xunit;

namespace norsaFen.Tests
{
	/// <summary>
	/// The drawer of the home screen and the screens it opens, used as a new user uses them.
	/// </summary>
	public class DrawerTests
	{
		[Fact]
		public void Header_ShowsProfileVehicleAndAgent_TheLabelSwitchesTheStoredVehicle()
		{
			using (var phone = AppFixture.LoggedIn("mmuster", "geheim1"))
			{
				var home = phone.Screen();
				// The agent's photo resource and name come from the first account's profile, and
				// this account shows the vehicle spinner icon.
				Assert.Contains("ImageView #customer_agent_photo [joergmueller]", home);
				Assert.Contains("#customer_agent_name_textview \"Jörg Müller\"", home);
				Assert.Contains("#vehicle_spinner [icon_chevron_down]", home);

				phone.Tap("vehicle_name_textview");
				// The menu lists every vehicle, including the ordered one, which has no plate and
				// shows its order state in place of one.
				Assert.Contains("menu: HH-MM 4712, VW Passat Variant | Bestellt, Skoda Octavia Combi | HH-MM 4713, Ford Transit Custom", phone.Screen());
				phone.Menu("HH-MM 4713, Ford Transit Custom");
				home = phone.Screen();
				Assert.Contains("#vehicle_name_textview \"HH-MM 4713, Ford Transit Custom\"", home);
				Assert.Contains("menu: Servicepartner | Mein Fahrzeug", home);
			}
			// A new start on the same home folder still shows 4713, so the drawer's choice is
			// stored and not just held by the activity.
			using (var phone = AppFixture.StartApp())
				Assert.Contains("#vehicle_name_textview \"HH-MM 4713, Ford Transit Custom\"", phone.Screen());

			using (var phone = AppFixture.LoggedIn("kfahrer", "geheim2"))
			{
				var home = phone.Screen();
				// The second account has no agent photo, so the default profile image shows, and
				// the spinner is hidden.
				Assert.Contains("ImageView #customer_agent_photo [profile]", home);
				Assert.Contains("#vehicle_name_textview \"B-KF 512, BMW 320d Touring\"", home);
				Assert.False(phone.Shows("vehicle_spinner"));
			}
		}

		[Fact]
		public void InfoPages_ShowTitlePictureAndPage_WithApprovalNotesAndExportDate()
		{
			using (var phone = AppFixture.LoggedIn("mmuster", "geheim1"))
			{
				// Each info page is opened from the drawer by its German title; Back returns to
				// home before the next page is opened.
				phone.Menu("Mobilitätsservice");
				var page = phone.Screen();
				Assert.Contains("[InfoActivity] Mobilitätsservice", page);
				Assert.Contains("#imageView [icon_details]", page);
				Assert.Contains("| Rufen Sie uns an: 040 555 0100 [tel:0405550100]", page);

				phone.Back();
				phone.Menu("Fahrzeugnutzung");
				page = phone.Screen();
				Assert.Contains("#imageView [icon_car_large]", page);
				Assert.Contains("| Wichtige Hinweise für die Rechnungsabwicklung", page);
				// The usage page lists the approval notes per plate, 4713 included, although 4712
				// is the current vehicle.
				Assert.Contains("| HH-MM 4713", page);
				Assert.Contains("| Wartung/Verschleiß: Bei Kosten über 500 € netto ist grundsätzlich die Freigabe der RALNEDOR einzuholen.", page);

				phone.Back();
				phone.Menu("Impressum");
				// The imprint page ends with the export stamp of the partner data.
				Assert.Contains("| Stand der Partnerdaten: 2026-11-30 04:00", phone.Screen());
			}
		}

		[Fact]
		public void CallButtonAndLinks_AskBeforeCalling_WithTheCostNote_OtherLinksOpenOutside()
		{
			using (var phone = AppFixture.LoggedIn("kfahrer", "geheim2", "en"))
			{
				// Menu entries can also be chosen by resource id, which this English-language run
				// does.
				phone.Menu("nav_damageservice");
				Assert.Contains("| Damage hotline: 0180 5 555 010 [tel:01805555010]", phone.Screen());
				phone.Tap("call_button");
				// The call button asks first, showing the number and cost note as Formatter
				// produces them for English.
				Assert.Contains("dialog \"Call 0180 / 55 55 010?\": 0,14 €/Min. from a german landline", phone.Screen());
				phone.Dialog("Nein");
				// Declining the dialog sends no intent at all.
				Assert.Empty(phone.Intents);
				phone.Tap("call_button");
				phone.Dialog("Ja");
				// The call intent carries the number with the page's own spacing, not the
				// digits-only form of the link.
				Assert.Equal("android.intent.action.CALL tel:01805 555 010", phone.Intents.Last());

				// A tel: link in the page text has its own confirmation, with a different button,
				// and dials the bare digits.
				phone.FollowLink("tel:01805555010");
				phone.Dialog("Anrufen");
				Assert.Equal("android.intent.action.CALL tel:01805555010", phone.Intents.Last());

				phone.Back();
				phone.Menu("nav_vehicle_usage");
				Assert.False(phone.Shows("call_button"));
				phone.FollowLink("www.approval-portal.example");
				Assert.Equal("android.intent.action.VIEW http://www.approval-portal.example", phone.Intents.Last());
			}
		}

		[Fact]
		public void Contact_CardsByAgentAndFeatures_ATapAsksToCallThatCard_TheMailButtonMailsIt()
		{
			using (var phone = AppFixture.LoggedIn("mmuster", "geheim1"))
			{
				phone.Menu("Kontakt");
				var screen = phone.Screen();
				// Seven cards for this account: row 0, the agent, has both a mail button and a
				// phone button, and row 2, a service card, has only a phone button.
				Assert.Contains("#contactRecyclerView (7 rows)", screen);
				Assert.Contains("[0] Jörg Müller | Ihr Kundenbetreuer | #mailbutton | #phonebutton", screen);
				Assert.Contains("[2] Schadenservice | Schaden melden und Reparatur planen | #phonebutton", screen);

				// Tapping a row asks to call that row's own number, with the German cost note.
				phone.TapRow("contactRecyclerView", 2);
				Assert.Contains("dialog \"0180 / 55 55 020 anrufen?\": 0,14 €/Min. aus dem deutschen Festnetz", phone.Screen());
				phone.Dialog("Ja");
				Assert.Equal("android.intent.action.CALL tel:01805 555 020", phone.Intents.Last());

				// Index 1 presses the second mail button shown; mail goes out at once, with no
				// dialog.
				phone.Tap("mailbutton", 1);
				Assert.DoesNotContain("dialog", phone.Screen());
				Assert.Equal("android.intent.action.SENDTO mailto:fuhrpark@fleetservice.example", phone.Intents.Last());
			}

			// The demo session, with no name and no password, has a shorter list of three cards.
			using (var phone = AppFixture.LoggedIn(null, null))
			{
				phone.Menu("Kontakt");
				var screen = phone.Screen();
				Assert.Contains("#contactRecyclerView (3 rows)", screen);
				Assert.Contains("[0] Fuhrparkverwaltung", screen);
			}
		}

		[Fact]
		public void SendFeedback_SendsAMailWithAppVersionAndDevice()
		{
			using (var phone = AppFixture.LoggedIn("mmuster", "geheim1"))
			{
				// Feedback opens no screen; it sends a single SEND intent whose text carries the
				// app version and the host's device data.
				phone.Menu("Feedback senden");
				var sent = phone.Intents.Single();
				Assert.StartsWith("android.intent.action.SEND message/rfc822 EMAIL=feedback@fleetservice.example", sent);
				Assert.Contains("App Version: 1.0 (1)", sent);
				Assert.Contains("Phone: Stand-in Phone - Android 8.0 (SDK 26)", sent);
			}
		}

		[Fact]
		public void Logout_AsksFirst_EndsTheTokenAndShowsLogin_DemoGoesStraightToLogin()
		{
			using (var phone = AppFixture.LoggedIn("kfahrer", "geheim2"))
			{
				var token = Session.Current.Token;
				// Logout asks first; after Abbrechen the token still works at the server, which
				// the direct request below confirms.
				phone.Menu("Abmelden");
				Assert.Contains("dialog \"Abmelden\": Möchten Sie sich wirklich abmelden?", phone.Screen());
				phone.Dialog("Abbrechen");
				Assert.Equal("MainActivity", phone.TopActivity);
				Assert.Equal(HttpStatusCode.OK, Profile(token));

				phone.Menu("Abmelden");
				phone.Dialog("Abmelden");
				Assert.Equal("LoginActivity", phone.TopActivity);
				Assert.Equal(HttpStatusCode.Unauthorized, Profile(token));
				Assert.False(Session.Current.IsValid);
			}
			using (var phone = AppFixture.StartApp())
				Assert.Equal("LoginActivity", phone.TopActivity);

			using (var phone = AppFixture.LoggedIn(null, null))
			{
				// In the demo session the login entry goes straight to the login screen, with no
				// dialog.
				phone.Menu("Anmelden");
				Assert.Equal("LoginActivity", phone.TopActivity);
			}
		}

		/// <summary>
		/// Sends a bare GET to the profile endpoint outside the app's own client, putting the token
		/// in the Login-Token header, and blocks on Result to return only the status code.
		/// </summary>
		static HttpStatusCode Profile(string token)
		{
			using (var client = new HttpClient())
			{
				client.DefaultRequestHeaders.Add("Login-Token", token);
				return client.GetAsync(Environment.GetEnvironmentVariable("NORSAFEN_API_URL") + "/profile").Result.StatusCode;
			}
		}
	}
}
