using System.Threading;
using System.Threading.Tasks;

namespace norsaFen.Shared.DeviceManagement
{
	/// <summary>
	/// The device the app runs on, as the platform's resolver reports it.
	/// </summary>
	public class Device
	{
		/// <summary>
		/// Set by the platform project at start.
		/// </summary>
		public static IDeviceResolver DeviceResolver { get; set; }

		public DevicePlatform Platform { get; set; }

		/// <summary>
		/// Push token of the device; null until the platform has one.
		/// </summary>
		public string DeviceToken { get; set; }

		public static Task<Device> GetCurrentAsync(CancellationToken cancellationToken = default(CancellationToken))
		{
			cancellationToken.ThrowIfCancellationRequested();
			return DeviceResolver.Resolve();
		}
	}
}
