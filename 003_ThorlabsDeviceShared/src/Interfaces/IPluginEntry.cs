using Thorlabs.Device.Shared.Common;

namespace Thorlabs.Device.Shared.Interfaces
{
    /// <summary>
    /// Discovery entry point: each returned DeviceInfo carries its own CreatePlugin factory, used
    /// later by DeviceDetail.Plugin.
    /// </summary>
    public interface IPluginEntry
    {
        /// <summary>
        /// Scanning available devices in current environment
        /// </summary>
        /// <returns>A list of device information</returns>
        DeviceInfo[] GetAvailableDevices();
    }
}
