using System;
using System.Linq;
using CommonServiceLocator;
using Thorlabs.Device.Plugin.Common;
using Thorlabs.Device.Plugin.Model;
using Thorlabs.Device.Shared.Common;
using Thorlabs.Device.Shared.Helper;
using Thorlabs.Device.Shared.Interfaces;
using Thorlabs.PluginInterfaces;
using LogHelper = Thorlabs.Device.Shared.Helper.LogHelper;
using System.Collections.Generic;
using System.Runtime.Remoting.Contexts;

namespace Thorlabs.Device.Plugin
{
    /// <summary>
    /// Declare a LCCPluginEntry object, LCCPluginEntry is a special implementation class for the PluginEntry interface.
    ///  When MainWindow initializes plugins, a LCCPluginEntry instance will be created.
    /// </summary>
    public class LCCPluginEntry : PluginEntry, IPluginEntry
    {
        /// <summary>
        /// A buffer of 10 KiB (10240 bytes) for the device list.
        /// </summary>
        private int MaxBufferSize = 1024 * 10;

        // LCCPluginEntry Constructor
        public LCCPluginEntry()
        {

        }

        // Implement the CreatePlugin method defined in PluginEntry, This method will be invoked by
        //  MainWindow instance automatically, and will create a instance of the LCCPlugin class.
        public override DevicePlugin CreatePlugin()
        {
            return new LCCPlugin(false);
        }

        public DevicePlugin CreatePluginStandlone()
        {
            return new LCCPlugin(true);
        }

        // Implement the GetAvailableDevices method defined in PluginEntry.
        public override int GetAvailableDevices(out string devices)
        {
            // Serial numbers are joined with commas. Two devices A and B give "A,B" and a return
            // value of 2. No devices give "" and 0.
            var deviceList = GetAvailableDevices();
            devices = "";
            foreach (var item in deviceList)
            {
                devices += item.SerialNumber + ",";
            }
            devices = devices.TrimEnd(',');
            return deviceList.Count();
        }

        public DeviceInfo[] GetAvailableDevices()
        {
            var deviceInfos = new List<DeviceInfo>();
            try
            {
                var list = new byte[MaxBufferSize];
                LCC25CommandProvider.List(list, MaxBufferSize);
                // Decodes the whole buffer, trims trailing NULs, splits on commas and drops fields
                // that start with a NUL.
                var availableDevices = System.Text.Encoding.UTF8
                    .GetString(list, 0, MaxBufferSize)
                    .TrimEnd('\0').Split(',')
                    .Where(result => !result.StartsWith("\0")).ToList();
                // Fields come in pairs: a serial number, then a descriptor whose '&'-separated
                // parts 2, 3 and 4 are product, manufacturer and port. Six fields give three
                // devices. An odd trailing field is ignored.
                if (availableDevices.Count > 1)
                    for (var i = 0; i < availableDevices.Count - 1; i += 2)
                    {
                        var arr = availableDevices[i + 1].Split('&');
                        deviceInfos.Add(new DeviceInfo()
                        {
                            SerialNumber = availableDevices[i],
                            Product = arr[2],
                            Manufactory = arr[3],
                            Port = arr[4],
                            CreatePlugin = CreatePluginStandlone
                        });
                    }
            }
            catch (Exception e)
            {
                // Any failure, such as a descriptor with fewer than five parts, is logged, and the
                // devices collected before it are still returned.
                LogHelper.Error(e.Message);
            }

            return deviceInfos.ToArray();
        }
    }
}
