using System;
using norsaFen.Droid;
using norsaFen.Shared.Data;
using Xunit;

namespace norsaFen.Tests
{
	/// <summary>
	/// The drawer's "my vehicle" screen: the timeline synced from the web API stand-in into timeline_events.
	/// </summary>
	public class MyVehicleTests
	{
		/// <summary>
		/// Blocks on a single-value SQL query so plain, non-async tests can check the table
		/// directly.
		/// </summary>
		static long Scalar(string sql) => Database.MainDb.ExecuteScalarAsync<long>(sql).GetAwaiter().GetResult();

		[Fact]
		public void Open_SyncsTheDriversEventsOfTheVehicle_NewestFirst()
		{
			using (var phone = AppFixture.LoggedIn())
			{
				phone.Menu("Mein Fahrzeug");
				// WaitFor holds until the text appears, because the events arrive from a
				// background sync after the screen opens.
				phone.WaitFor("Langenhorn");
				var screen = phone.Screen();
				Assert.Contains("RecyclerView #recyclerView (11 rows)", screen);
				// Each row reads date, event type, place or subject, and detail, using German date
				// and number formats.
				Assert.Contains("[0] 02.11.2025 | Betankung | Shell Langenhorn, Hamburg | Kraftstoff Diesel, 49,77 Liter bei 48.190 km", screen);
				Assert.Contains("[1] 21.10.2025 | Reifenwechsel | Reifenwelt Eidelstedt, Hamburg | Winterreifen montiert, Sommerreifen eingelagert", screen);
				Assert.Contains("[3] 14.10.2025 | Serviceanfrage | Reifenwechsel | Umstecken auf Winterreifen angefragt", screen);
				Assert.Contains("[10] 02.11.2022 | Bestellt | VW Passat Variant | Bestellung beim Leasinggeber aufgegeben", screen);
				// Events with this title are not listed.
				Assert.DoesNotContain("Poolfahrt", screen);

				// The entry of the screen already open does not stack a second one.
				phone.Menu("Mein Fahrzeug");
				// One Back is enough to return to home, so opening the entry again did not stack a
				// second screen.
				phone.Back();
				Assert.Equal("MainActivity", phone.TopActivity);
				Assert.Empty(phone.Crashes);
			}
		}

		[Fact]
		public void OpenAgain_FetchesOnlyNewerEvents_ReplacesLifetimeEvents_AndWithoutTheApiListsWhatIsStored()
		{
			using (var phone = AppFixture.LoggedIn())
			{
				phone.Menu("Mein Fahrzeug");
				phone.WaitFor("Langenhorn");
				phone.Back();
				// A fuel event below the newest stored one is not asked for again; lifetime events are fetched whole.
				Database.MainDb.ExecuteAsync("update timeline_events set title = 'Alt' where id = 1002").GetAwaiter().GetResult();
				Database.MainDb.ExecuteAsync("delete from timeline_events where id = 1011").GetAwaiter().GetResult();

				phone.Menu("Mein Fahrzeug");
				// Waiting for a lifetime event's title shows the second sync has finished.
				phone.WaitFor("| Zugelassen |");
				var screen = phone.Screen();
				// Ten rows remain: 1011 stays deleted, 1002 has its real title back, and no id is
				// stored twice.
				Assert.Contains("(10 rows)", screen);
				Assert.DoesNotContain("Aral Bramfeld", screen);
				Assert.DoesNotContain("| Alt |", screen);
				Assert.Equal(Scalar("select count(distinct id) from timeline_events"), Scalar("select count(*) from timeline_events"));
			}

			var apiUrl = Environment.GetEnvironmentVariable("NORSAFEN_API_URL");
			Environment.SetEnvironmentVariable("NORSAFEN_API_URL", "http://127.0.0.1:9/api/mobile");
			try
			{
				// There is no NewHome, so the same home folder with its ten stored rows is reused.
				using (var phone = AppFixture.StartApp())
				{
					phone.Menu("Mein Fahrzeug");
					phone.WaitFor("Langenhorn");
					Assert.Contains("(10 rows)", phone.Screen());
					Assert.Empty(phone.Crashes);
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("NORSAFEN_API_URL", apiUrl);
			}
		}

		[Fact]
		public void SwitchingTheVehicleInTheDrawer_ListsThatVehiclesEvents()
		{
			using (var phone = AppFixture.LoggedIn())
			{
				phone.Menu("Mein Fahrzeug");
				phone.WaitFor("Langenhorn");
				phone.Tap("vehicle_name_textview");
				phone.Menu("HH-MM 4713, Ford Transit Custom");
				// Switching the vehicle in the drawer reloads the list for 4713, with none of
				// 4712's events.
				phone.WaitFor("UVV-Prüfung");
				var screen = phone.Screen();
				Assert.Contains("(6 rows)", screen);
				Assert.Contains("[0] 30.10.2025 | Betankung | Shell Rahlstedt, Hamburg", screen);
				Assert.DoesNotContain("Langenhorn", screen);
			}
		}

		[Fact]
		public void DemoSession_ListsTheDemoEvents()
		{
			using (var phone = AppFixture.LoggedIn(null))
			{
				// The demo drawer has no Mein Fahrzeug entry; Fahrzeugdaten opens the same
				// activity, with four demo events.
				phone.Menu("Fahrzeugdaten");
				Assert.Equal("MyVehicleActivity", phone.TopActivity);
				var screen = phone.Screen();
				Assert.Contains("(4 rows)", screen);
				Assert.Contains("[0] 06.02.2016 | Betankung | Hamburg, Beispielweg 2 | Kraftstoff Diesel, 53,16 Liter bei 80 km", screen);
				Assert.Contains("[3] 02.01.2016 | Bestellt", screen);
			}
		}

		[Fact]
		public void Resume_ChecksVehicleDataAndHidesEntriesOfFeaturesNotActivated_OptionsMenuEmpty()
		{
			using (var phone = AppFixture.LoggedIn("kfahrer", "geheim2"))
			{
				phone.Menu("Mein Fahrzeug");
				phone.WaitFor("Berlin");
				var screen = phone.Screen(options: true);
				// For this account the vehicle data entry is checked in the drawer, and the
				// options menu is empty.
				Assert.Contains("menu: Servicepartner | Mein Fahrzeug | Fahrzeugdaten (checked) | Mobilitätsservice |", screen);
				Assert.EndsWith("options:", screen);
				phone.Back();
				// Back on home, these four feature entries follow one another.
				Assert.Contains("| Fahrzeugdaten | Nutzungsdaten | Meine Schäden | Pannenhilfe |", phone.Screen());
			}
		}
	}
}
