/*
 * Drives the app on the Android host the way a new user would: terms, then login, then home. A
 * second start on the same home folder must then open straight on home. A further test enters
 * through the demo button instead of logging in.
 */
using norsaFen.Droid;
using Xunit;

namespace norsaFen.Tests
{
	/// <summary>
	/// The app started on the Android host as a new user starts it.
	/// </summary>
	public class AppStartTests
	{
		[Fact]
		public void Start_TermsThenLoginThenHome_AndTheStoredSessionOnTheNextStart()
		{
			// NewHome is called once only, because the second StartApp below reuses this folder,
			// and that reuse is how the next start sees the stored session.
			AppFixture.NewHome();
			using (var phone = AppFixture.StartApp())
			{
				Assert.Equal("TermsOfUsageActivity", phone.TopActivity);
				phone.Tap("accept_button");
				Assert.Equal("LoginActivity", phone.TopActivity);

				phone.Type("login_name", "mmuster");
				phone.Tap("login_button");
				// With the password missing, the login screen answers with a toast asking for both
				// fields.
				Assert.Contains("toast: Bitte Benutzername und Passwort eingeben.", phone.Screen());
				phone.Type("login_password", "falsch");
				phone.Tap("login_button");
				// A wrong password shows the server's message as a toast, the same text ApiTests
				// gets from LoginAsync.
				Assert.Contains("toast: Benutzername oder Passwort ist falsch.", phone.Screen());

				phone.Type("login_password", "geheim1");
				phone.Tap("login_button");
				Assert.Equal("MainActivity", phone.TopActivity);
				var home = phone.Screen();
				Assert.Contains("#profile_name_textview \"Max Mustermann\"", home);
				Assert.Contains("#vehicle_name_textview \"HH-MM 4712, VW Passat Variant\"", home);
			}

			using (var phone = AppFixture.StartApp())
			{
				// No terms and no login screen appear: both the acceptance and the session were
				// kept in the home folder.
				Assert.Equal("MainActivity", phone.TopActivity);
				Assert.Empty(phone.Crashes);
			}
		}

		[Fact]
		public void Start_DemoEntryOpensHomeWithLoginRetitledAndNoVehicleSwitch()
		{
			using (var phone = AppFixture.LoggedIn(null))
			{
				var home = phone.Screen();
				// In the demo session the drawer shows a login entry, and the my-vehicle entry is
				// absent.
				Assert.Contains("| Anmelden", home);
				Assert.DoesNotContain("Mein Fahrzeug", home);
			}
		}
	}
}
