using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Backend;
using norsaFen.Droid;
using norsaFen.Shared;
using norsaFen.Shared.Data;
using norsaFen.Droid.Tools;
using norsaFen.Shared.Actions;
using norsaFen.Shared.DeviceManagement;
using norsaFen.Shared.Runtime;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace norsaFen.Tests
{
	/// <summary>
	/// A fresh phone: its own personal folder, the web API stand-in on 127.0.0.1 and the app's bootstrap.
	/// </summary>
	public static class AppFixture
	{
		static AppFixture()
		{
			// Test threads wait by blocking pool threads; enough of them keep the app's own pool work
			// (continuations posted to its UI thread) from queueing behind them.
			ThreadPool.SetMinThreads(32, 32);
			// A free port on this machine, so test runs side by side do not meet.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var apiUrl = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			BackendServer.Start(apiUrl);
			Environment.SetEnvironmentVariable("NORSAFEN_API_URL", apiUrl + "/api/mobile");
		}

		/// <summary>
		/// Points HOME at a new folder: a phone the app has never run on.
		/// </summary>
		public static void NewHome()
		{
			var home = Path.Combine(Path.GetTempPath(), "norsaFen-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(home);
			Environment.SetEnvironmentVariable("HOME", home);
		}

		/// <summary>
		/// A new phone with the app's bootstrap run on the bundled database, as the application does.
		/// </summary>
		public static async Task ResetAsync()
		{
			NewHome();
			Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
			Device.DeviceResolver = new AndroidDeviceResolver();
			using (var mainDb = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", "main.db")))
				await BootStrapper.ExecuteAsync(mainDb);
		}

		/// <summary>
		/// Logs in as the app's login screen does: token, then profile.
		/// </summary>
		public static async Task LoginAsync(string name = "mmuster", string password = "geheim1")
		{
			await ResetAsync();
			Session.Current.Token = await Session.Current.LoginAsync(name, password);
			await Session.Current.RefreshProfileAsync();
		}

		/// <summary>
		/// Starts the app on the Android host, as a new process: on filling stations.
		/// </summary>
		public static AndroidHost.Phone StartApp(string language = "de")
		{
			PartnerCache.Instance.CategoryId = Category.IdFillingStation;
			var phone = new AndroidHost.Phone { Language = language };
			phone.Start(typeof(RalnedorApplication).Assembly);
			return phone;
		}

		/// <summary>
		/// A new phone: terms accepted, then logged in through the login screen (the demo entry without a name).
		/// </summary>
		public static AndroidHost.Phone LoggedIn(string name = "mmuster", string password = "geheim1", string language = "de")
		{
			NewHome();
			var phone = StartApp(language);
			phone.Tap("accept_button");
			if (name == null)
				phone.Tap("demo_button");
			else
			{
				phone.Type("login_name", name);
				phone.Type("login_password", password);
				phone.Tap("login_button");
			}
			Assert.Equal("MainActivity", phone.TopActivity);
			return phone;
		}
	}
}
