using System;
using System.IO;
using System.Threading.Tasks;
using Backend;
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
	public static class Phone
	{
		public const string ApiUrl = "http://127.0.0.1:5399";

		static Phone()
		{
			BackendServer.Start(ApiUrl);
			Environment.SetEnvironmentVariable("NORSAFEN_API_URL", ApiUrl + "/api/mobile");
		}

		/// <summary>
		/// Points HOME at a new folder and runs the app's bootstrap on the bundled database.
		/// </summary>
		public static async Task ResetAsync()
		{
			var home = Path.Combine(Path.GetTempPath(), "norsaFen-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(home);
			Environment.SetEnvironmentVariable("HOME", home);
			Device.DeviceResolver = new TestDeviceResolver();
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

		class TestDeviceResolver : IDeviceResolver
		{
			public Task<Device> Resolve() => Task.FromResult(new Device { Platform = DevicePlatform.Android, DeviceToken = "device-1" });
		}
	}
}
