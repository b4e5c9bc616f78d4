/*
 * Declares the two device platforms and an asynchronous contract that resolves a Device.
 */
using System.Threading.Tasks;

namespace norsaFen.Shared.DeviceManagement
{
    public enum DevicePlatform
    {
        Android, iOS
    }

    public interface IDeviceResolver
    {
        Task<Device> Resolve();
    }
}
