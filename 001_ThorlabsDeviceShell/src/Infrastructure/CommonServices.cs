/*
 * Keeps one shared registry of plugin entries and the devices they report, and connects or
 * disconnects those devices by serial number. The single instance from GetInstance holds the
 * entries added by CreateEntry and a cached device-detail list. GetAllDevicesDetailList builds
 * that list on its first call and reconciles it with a fresh scan on later calls. Connect and
 * disconnect look devices up in this cache, so it must be filled first. They then call the plugin
 * controller, set IsConnected and publish a ConnectDeviceEvent through the event aggregator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CommonServiceLocator;
using Prism.Events;
using Telerik.Windows.Controls;
using Thorlabs.Device.Plugin;
using Thorlabs.Device.Shared.Common;
using Thorlabs.Device.Shared.Helper;
using Thorlabs.Device.Shared.Interfaces;
using Thorlabs.Device.Shell.Localization;

namespace Thorlabs.Device.Shell.Infrastructure
{
    public class CommonServices
    {
        /// <summary>
        /// Entries are queried in insertion order when devices are gathered, and CreateEntry is the
        /// only code here that adds to this list.
        /// </summary>
        private List<IPluginEntry> entries = new List<IPluginEntry>();

        /// <summary>
        /// This stays null until the first GetAllDevicesDetailList call. After that the same list
        /// object is kept and edited in place, so callers holding it see later changes.
        /// </summary>
        private List<DeviceDetail> deviceDetails;

        private static readonly CommonServices instance = new CommonServices();

        private LocalizationService localizationService = LocalizationService.GetInstance();

        private EventAggregator eventAggregator = ServiceLocator.Current.GetInstance<EventAggregator>();

        /// <summary>
        /// Cleared on the first failed connect, so only that one failure skips the alert dialog.
        /// </summary>
        private bool isFirstConnect = true;

        private CommonServices()
        {

        }

        public static CommonServices GetInstance()
        {
            return instance;
        }
        public void CreateEntry()
        {
            LCCPluginEntry entry = new LCCPluginEntry();
            entries.Add(entry);
        }


        public List<DeviceInfo> GetAllDeviceInfoList()
        {
            List<DeviceInfo> deviceInfoList = new List<DeviceInfo>();

            foreach (var entry in entries)
            {
                // Each entry's devices are appended as they are, so a serial number reported by
                // two entries appears twice.
                deviceInfoList.AddRange(entry.GetAvailableDevices());
            }

            return deviceInfoList;
        }

        public List<DeviceDetail> GetAllDevicesDetailList()
        {
            if (deviceDetails == null)
            {
                deviceDetails = new List<DeviceDetail>();

                foreach (var device in GetAllDeviceInfoList())
                {
						deviceDetails.Add(new DeviceDetail(device));
                }
            }
            else
            {
                var devices = GetAllDeviceInfoList();

                // The list is reconciled by serial number rather than rebuilt, so existing
                // DeviceDetail objects keep state such as IsConnected. Example: with A and B
                // cached and a scan returning B and C, removeDevices is A, addDevices is C, and
                // the list ends as B, C.
                var addDevices = devices.Where(d => deviceDetails.All(di => di.SerialNumber != d.SerialNumber))
                    .Select(d => new DeviceDetail(d)).ToList();

                // Both sets are materialised with ToList before the list is edited, because the
                // lazy queries read deviceDetails and enumerating them while it changes would
                // throw.
                var removeDevices = deviceDetails.Where(di => devices.All(d => di.SerialNumber != d.SerialNumber)).ToList();

                foreach (var deviceDetail in removeDevices)
                {
                    deviceDetails.Remove(deviceDetail);
                }

                foreach (var deviceDetail in addDevices)
                {
                    deviceDetails.Add(deviceDetail);
                }
            }

            return deviceDetails;
        }


        public bool ConnectDevice(string serialNumber, bool isDisplayAlert)
        {
            try
            {
                var device = deviceDetails.FirstOrDefault(di => di.SerialNumber == serialNumber);

                if (device == null)
                {
                    throw new ArgumentException(serialNumber + " is not a available device serial number");
                }

                // Connect runs before IsConnected is set, so if the controller throws, the flag
                // stays unchanged and no event is published.
                device.Plugin.GetControler().Connect(device.SerialNumber);

                LogHelper.Info("Connect " + serialNumber + " successfully!");

                device.IsConnected = true;

                eventAggregator.GetEvent<ConnectDeviceEvent>().Publish(device);
            }
            catch (Exception e)
            {
                LogHelper.Error("Connect " + serialNumber + " failed!");
                
                LogHelper.Error(e.Message);
                // The first failure in the instance's lifetime returns false silently even when
                // isDisplayAlert is true. For example, repeated failing calls with alerts on show
                // no dialog the first time and one dialog on each later failure.
                if (isFirstConnect)
                {
                    isFirstConnect = false;
                    return false;
                }

                if (isDisplayAlert)
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock
                        {
                            FontSize = 14,
                            Text = e.Message,
                            TextWrapping = TextWrapping.Wrap,
                            Width = 250,
                            VerticalAlignment = System.Windows.VerticalAlignment.Center
                        },
                        Owner = Application.Current.MainWindow,
                        Header = localizationService.GetLocalizationString(ShellLocalizationKey.Alert),
                        OkButtonContent = localizationService.GetLocalizationString(ShellLocalizationKey.OK)
                    });
                }

                return false;
            }

            return true;
        }

        public void DisconnectDevice(string serialNumber)
        {
            var device = deviceDetails.FirstOrDefault(di => di.SerialNumber == serialNumber);

            if (device == null)
            {
                throw new ArgumentException(serialNumber + " is not a available device serial number");
            }

            device.IsConnected = false;

            // IsConnected is cleared before the controller call, so it stays false even if
            // Disconnect throws.
            device.Plugin.GetControler().Disconnect();

            // A null payload tells subscribers that no device is connected.
            eventAggregator.GetEvent<ConnectDeviceEvent>().Publish(null);

            ClearStatus();

            LogHelper.Info("Disconnect "+serialNumber);
        }

        public void ClearStatus()
        {
            eventAggregator.GetEvent<StatusBarUpdateEvent>().Publish(" ");
        }

        public DeviceDetail GetDeviceDetail(string serialNumber)
        {
            // Returns null for an unknown serial number, whereas the connect and disconnect
            // methods throw in that case.
            return deviceDetails.FirstOrDefault(di => di.SerialNumber == serialNumber);
        }
    }
}
