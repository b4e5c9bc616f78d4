using System.Threading.Tasks;
using norsaFen.Shared.DeviceManagement;

namespace norsaFen.Droid.Tools
{
	/// <summary>
	/// This device as an Android device, with the push token the application sets (null until then).
	/// </summary>
	public class AndroidDeviceResolver : IDeviceResolver
	{
		private string token;

		public void SetToken(string token)
		{
			this.token = token;
		}

		public Task<Device> Resolve()
		{
			return Task.FromResult(new Device { Platform = DevicePlatform.Android, DeviceToken = token });
		}
	}
}
