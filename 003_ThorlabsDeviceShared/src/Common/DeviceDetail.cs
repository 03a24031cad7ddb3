/*
 * Wraps a DeviceInfo as a bindable item for a device list. Product, SerialNumber and Port read and
 * write straight through to the wrapped DeviceInfo and raise no change notification. Only
 * IsConnected and IsSelected notify bindings, through SetProperty. The plugin is built on first
 * read of Plugin from the DeviceInfo's CreatePlugin factory, and Connect and Disconnect both reach
 * the device through that plugin's controller.
 */
using System;

using Prism.Mvvm;

using Thorlabs.PluginInterfaces;

namespace Thorlabs.Device.Shared.Common
{
    public class DeviceDetail : BindableBase, ICloneable
    {
        #region private fields
        private string friendlyName;
        private bool isConnected;
        private bool isSelected;
        private DevicePlugin plugin;
        private DeviceInfo deviceInfo;

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="device"></param>
        public DeviceDetail(DeviceInfo device)
        {
            // Nothing checks device for null, yet the pass-through properties, FriendlyName and
            // Plugin all dereference it.
            this.deviceInfo = device;
        }
        #endregion

        #region Properties

        /// <summary>
        /// device product type
        /// </summary>
        public string Product
        {
            get => deviceInfo.Product;
            set => deviceInfo.Product = value;
        }

        /// <summary>
        /// devices serial number identifier
        /// </summary>
        public string SerialNumber
        {
            get => deviceInfo.SerialNumber;
            set => deviceInfo.SerialNumber = value;
        }

        /// <summary>
        /// device connected port number identifier
        /// </summary>
        public string Port
        {
            get => deviceInfo.Port;
            set => deviceInfo.Port = value;
        }

        /// <summary>
        /// mnemonic name for the device
        /// </summary>
        public string FriendlyName
        {
            // A null or empty friendly name falls back to Port, e.g. with no name set and Port
            // "COM3" this returns "COM3"; the setter raises no notification.
            get => !String.IsNullOrEmpty(this.friendlyName) ? friendlyName : Port;
            set => friendlyName = value;
        }
        /// <summary>
        /// device connected state
        /// </summary>
        public bool IsConnected
        {
            get => isConnected;
            set => SetProperty(ref isConnected, value);
        }

        /// <summary>
        /// device selected state
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        /// <summary>
        /// device plugin instance
        /// </summary>
        public DevicePlugin Plugin
        {
            get
            {
                if (plugin == null)
                {
                    // The result is cached. If the factory returns something that is not a
                    // DevicePlugin, the cast gives null, the cache stays null and the factory runs
                    // again on the next read.
                    plugin = deviceInfo.CreatePlugin() as DevicePlugin;
                }

                return plugin;
            }
        }
        #endregion
        public DeviceDetail Clone()
        {
            // MemberwiseClone is shallow: the clone shares the same DeviceInfo and cached plugin,
            // so setting Product, SerialNumber or Port on one changes the other.
            return (DeviceDetail)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.MemberwiseClone();
        }

        //连接
        public void Connect(string connectStr)
        {
            // The ?. guards only Plugin, so with no plugin the call is skipped without any error.
            Plugin?.GetControler().Connect(connectStr);
        }
        //断开连接
        public void Disconnect()
        {
            Plugin?.GetControler().Disconnect();
        }
    }
}
