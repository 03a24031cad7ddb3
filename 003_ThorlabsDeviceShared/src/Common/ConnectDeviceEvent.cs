using Prism.Events;

namespace Thorlabs.Device.Shared.Common
{
    /// <summary>
    /// Prism pub/sub event carrying the device just connected; null means no device is connected.
    /// </summary>
    public class ConnectDeviceEvent : PubSubEvent<DeviceDetail>
    {
    }
}
