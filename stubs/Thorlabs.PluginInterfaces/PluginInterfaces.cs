// Stand-in for the host program's plug-in contract (Thorlabs.PluginInterfaces), which the host
// program hands in and is not served here: only the members this program calls.
using System;
using System.Collections.Generic;
using System.Windows;

namespace Thorlabs.PluginInterfaces
{
    /// <summary>
    /// Discovers the devices of one kind and creates their plug-ins.
    /// </summary>
    public abstract class PluginEntry
    {
        public abstract DevicePlugin CreatePlugin();

        /// <summary>
        /// Writes the comma-separated serial numbers and returns their count.
        /// </summary>
        public abstract int GetAvailableDevices(out string devices);
    }

    public abstract class DevicePlugin : IDisposable
    {
        public abstract PluginControler GetControler();

        public abstract DeviceSDK GetDeviceSDK();

        public abstract IPluginUI GetPluginUI();

        public abstract void Dispose();
    }

    public abstract class PluginControler
    {
        /// <summary>
        /// Tells the host that the device with this serial number was lost.
        /// </summary>
        public event Action<string> DeviceDroppedEvent;

        public abstract void Connect(string id);

        public abstract void Disconnect();

        public abstract bool IsConnected();

        public abstract void SetLocalization(string lanId);

        public void DeviceDropped(string serialNumber)
        {
            DeviceDroppedEvent?.Invoke(serialNumber);
        }
    }

    /// <summary>
    /// The actions a third-party program can run, described by GetActions as JSON.
    /// </summary>
    public abstract class DeviceSDK
    {
        public abstract string GetActions();

        public abstract void InvokeNonQueryAction(string actionName, double paramValue);

        public abstract void InvokeNonQueryAction(string actionName, string strParams);

        public abstract void InvokeQueryAction(string actionName, out double returnValue);

        public abstract void InvokeQueryAction(string actionName, out string returnValue);
    }

    public interface IPluginUI
    {
        FrameworkElement GetMainView();

        FrameworkElement GetTopView();
    }

    public enum BaseType
    {
        Void,
        Int,
        Double,
        String,
        Enum,
    }

    public class DeviceAction
    {
        public string Name { get; set; }

        public BaseType ReturnType { get; set; }

        public string Unit { get; set; }

        public List<ActionParameter> Parameters { get; set; }
    }

    public class ActionParameter
    {
        public string Name { get; set; }

        public BaseType ParamType { get; set; }

        public double Max { get; set; }

        public double Min { get; set; }

        public string Unit { get; set; }

        /// <summary>
        /// Flat name,value pairs of an enum parameter, e.g. "Off,0,On,1".
        /// </summary>
        public string EnumDefinition { get; set; }
    }
}
