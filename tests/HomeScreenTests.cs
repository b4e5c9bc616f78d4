/*
 * Exercises the home screen's map, partner panel, search list, category options and brand
 * preferences on the Android host, logged in on a new home folder. Map state is read from the
 * host's dump lines: camera, markers with their position, label and bitmap, circles and the panel.
 * Marker ids are generated, so tests that tap a single partner first look up its id by position.
 * Counts and distances come from the sample partners in the bundled database.
 */
using System.Linq;
using System.Text.RegularExpressions;
using norsaFen.Droid;
using norsaFen.Shared;
using norsaFen.Shared.Data;
using Xunit;

namespace norsaFen.Tests
{
	/// <summary>
	/// The home screen and the brand preferences, used by a new user on the sample partners.
	/// </summary>
	public class HomeScreenTests
	{
		/// <summary>
		/// Returns the marker id drawn at an exact position string in the dump, so a partner can be
		/// tapped without knowing its generated id; if no marker is there, the result is an empty
		/// string.
		/// </summary>
		static string MarkerAt(AndroidHost.Phone phone, string position) =>
			Regex.Match(phone.Screen(), @"marker (m\d+) at " + Regex.Escape(position)).Groups[1].Value;

		[Fact]
		public void Map_OpensOnHamburgOrTheLastLocation_AndReclustersWithTheCamera()
		{
			using (var phone = AppFixture.LoggedIn())
			{
				var map = phone.Screen();
				// With no known location, the camera opens on a fixed Hamburg point at zoom 10.
				Assert.Contains("#map camera 53.5511,9.9937 zoom 10", map);
				// Marker m0 is a cluster of three partners, drawn as a 112-pixel bitmap labelled
				// with its count; ten markers are shown in all.
				Assert.Contains("marker m0 \"3\" at 53.5752,9.9449 bitmap 112x112 \"3\"", map);
				Assert.Equal(10, Regex.Matches(map, " marker ").Count);

				phone.MoveCamera(53, 10, 5);
				// Zooming out to 5 merges 13 partners into one cluster; the label caps at 10+ and
				// the bitmap grows to 125 pixels.
				Assert.Contains("\"13\" at 53.5752,9.9449 bitmap 125x125 \"10+\"", phone.Screen());
				phone.MoveCamera(53.55, 10, 8);
				// At zoom 8 that cluster splits again, leaving 9 partners at the same spot.
				Assert.Contains("\"9\" at 53.5752,9.9449 bitmap 112x112 \"9\"", phone.Screen());
			}

			// A phone with a last known location: the camera opens there rather than on the fixed
			// point.
			using (var phone = new AndroidHost.Phone { Location = (53.6, 9.96) })
			{
				phone.Start(typeof(RalnedorApplication).Assembly);
				Assert.Contains("#map camera 53.6,9.96 zoom 10", phone.Screen());
			}
		}

		[Fact]
		public void Markers_ClusterZoomsIn_PartnerShowsPanelAndSendsIntents_EmptyMapClears()
		{
			using (var phone = AppFixture.LoggedIn())
			{
				phone.Menu("Werkstatt");
				// A single partner's marker opens the panel with the name only; this partner has
				// no info text, no mail and no radius, so those views and the circle are absent.
				phone.TapMarker(MarkerAt(phone, "53.5562,9.9361"));
				var petersen = phone.Screen();
				Assert.Contains("#partnerSelectionNameView \"Kfz Petersen\"", petersen);
				Assert.DoesNotContain("partnerSelectionInfoView", petersen);
				Assert.DoesNotContain("partnerEmailButton", petersen);
				Assert.DoesNotContain("circle", petersen);

				phone.TapMap(53.5, 10);
				// A tap on empty map hides the panel.
				Assert.Contains("panel Hidden", phone.Screen());

				phone.TapMarker("3");
				// Tapping the cluster labelled 3 zooms the camera in to 13.71.
				Assert.Contains("zoom 13.71", phone.Screen());
				phone.TapMarker("2");
				phone.TapMarker(MarkerAt(phone, "53.6092,9.9581"));
				var vw = phone.Screen();
				// The selected partner's marker turns azure, and its 25 km service radius is drawn
				// as a circle of 25000 m.
				Assert.Contains("at 53.6092,9.9581 azure", vw);
				Assert.Contains("circle at 53.6092,9.9581 radius 25000 m", vw);
				Assert.Contains("#partnerSelectionNameView \"Autohaus Nord VW\"", vw);
				Assert.Contains("\"Hol- und Bringservice im Umkreis von 25 km · Ersatzwagen · kostenlose Wagenwäsche · kostenlose UVV-Prüfung\"", vw);

				phone.Tap("partnerCallButton");
				phone.Tap("partnerEmailButton");
				phone.Tap("routeButton");
				// Call, mail and route each send one intent; the route URL carries the position
				// and the URL-escaped name.
				Assert.Equal(new[] { "android.intent.action.CALL tel:040 5555501", "android.intent.action.SENDTO mailto:vw@autohaus-nord.example",
					"android.intent.action.VIEW http://maps.google.com/maps?daddr=53.6092,9.9581(Autohaus%20Nord%20VW)" }, phone.Intents.Select(i => i.Trim()));

				phone.TapMap(53.5, 10);
				var cleared = phone.Screen();
				// A tap on empty map clears the panel, the highlight and the circle together.
				Assert.Contains("panel Hidden", cleared);
				Assert.DoesNotContain("azure", cleared);
				Assert.DoesNotContain("circle", cleared);
			}
		}

		[Fact]
		public void Search_NearbyListByName_NothingFound_ClearedAroundTheMapCentre_RowSelects()
		{
			using (var phone = AppFixture.LoggedIn())
			{
				var nearby = phone.Screen();
				// The list opens with 14 filling stations, each with its address and distance in
				// km, written with a decimal comma.
				Assert.Contains("#recyclerview (14 rows)", nearby);
				Assert.Contains("[0] Esso Hammerbrook | Süderstraße 100, 20097 Hamburg | in 2,8 km", nearby);
				phone.TapRow("recyclerview", 0);
				// Tapping a list row selects that partner on the map.
				Assert.Contains("at 53.5472,10.0351 azure", phone.Screen());

				phone.Type("search_view", "shell");
				phone.Submit("search_view");
				var shell = phone.Screen();
				Assert.Contains("(4 rows)", shell);
				// The name search finds four stations, one of them far outside Hamburg, so it is
				// not bound to the visible map.
				Assert.Contains("[3] Shell Bremen | Stresemannstraße 20, 28207 Bremen | in 92,5 km", shell);

				phone.MoveCamera(52.52, 13.4, 10);
				phone.Type("search_view", "xyz");
				phone.Submit("search_view");
				// With the camera on Berlin, a query with no match empties the list.
				Assert.Contains("(0 rows)", phone.Screen());
				phone.Type("search_view", "");
				var berlin = phone.Screen();
				// Clearing the text restores the nearby list around the new map centre, where
				// there is one station.
				Assert.Contains("(1 rows)", berlin);
				Assert.Contains("[0] Aral Landsberger Allee | Landsberger Allee 200, 10367 Berlin | in 4,9 km", berlin);
			}
		}

		[Fact]
		public void Category_ChosenInTheDeviceLanguage_MapAndListFollow_SelectionCleared()
		{
			using (var phone = AppFixture.LoggedIn(language: "en"))
			{
				// The category options are listed in English for this device language.
				Assert.Contains("options: Glass repair | Rental car | Tires | Filling station | Workshop", phone.Screen(options: true));
				// A row is selected first, so the category switch can be seen to hide the panel.
				phone.TapRow("recyclerview", 0);
				phone.Menu("Workshop");

				var workshops = phone.Screen();
				Assert.Contains("panel Hidden", workshops);
				// The map and the list both switch to workshops.
				Assert.Contains("\"3\" at 53.6092,9.9581", workshops);
				Assert.Contains("(13 rows)", workshops);
				Assert.Contains("[0] Ford Hansa Garage", workshops);
				// The list and the map read the new category apart; a row still finds its marker.
				phone.TapRow("recyclerview", 2);
				// Row 2 of the workshop list highlights the partner at the same position the
				// marker test taps as a single marker.
				Assert.Contains("at 53.5562,9.9361 azure", phone.Screen());
			}
		}

		[Fact]
		public void Preferences_BrandsFilterOnReturn_VehicleMakeForWorkshops_RestrictionKept()
		{
			using (var phone = AppFixture.LoggedIn())
			{
				phone.Menu("Einstellungen");
				Assert.Contains("mbrand_4 \"Tankstellen\": Alle (choices: Aral, Esso, Jet, Shell, Total)", phone.Screen());
				phone.SetPreference("mbrand_4", "Shell", "Aral");
				phone.SetPreference("mbrand_3", "Michelin");
				// The chosen brands show in list order, not in the order they were set.
				Assert.Contains("mbrand_4 \"Tankstellen\": Aral, Shell", phone.Screen());
				phone.Back();
				var fuel = phone.Screen();
				// Back on home the filter applies: seven stations remain, and the deselected brand
				// is gone.
				Assert.Contains("(7 rows)", fuel);
				Assert.DoesNotContain("Esso", fuel);

				phone.Tap("vehicle_name_textview");
				phone.Menu("HH-MM 4713, Ford Transit Custom");
				phone.Menu("Werkstatt");
				var workshops = phone.Screen();
				// After switching to 4713, three workshops are left, which the test name ties to
				// the vehicle's make.
				Assert.Contains("(3 rows)", workshops);
				Assert.Contains("[2] Autohaus Rodigallee", workshops);

				// The profile allows Continental tyres only: Michelin leaves none.
				phone.Menu("Reifen");
				Assert.Contains("(0 rows)", phone.Screen());
				phone.Menu("Einstellungen");
				// SetPreference with no values clears the tyre choice; only the profile's
				// restriction is left, giving two partners.
				phone.SetPreference("mbrand_3");
				phone.Back();
				var tires = phone.Screen();
				Assert.Contains("(2 rows)", tires);
				Assert.Contains("[0] Reifenwelt Eidelstedt", tires);
				Assert.Contains("[1] Reifen Kröger", tires);
				Assert.Empty(phone.Crashes);
			}
		}
	}
}
