// Example host: does a third-party program's part with the device plug-in. It picks a device,
// creates the plug-in through LCCPluginEntry.CreatePlugin, connects, shows the plug-in's views in
// one window, and on close disconnects and disposes the plug-in.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Thorlabs.Device.Plugin;
using Thorlabs.PluginInterfaces;

namespace PluginHost
{
    public static class Program
    {
        /// <summary>
        /// The serial number is the first argument, or else the first device listed.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            var app = new Application();
            app.Startup += (sender, e) => Start(args);
            app.Run();
        }

        private static void Start(string[] args)
        {
            var entry = new LCCPluginEntry();
            string serialNumber = args.FirstOrDefault();
            if (serialNumber == null)
            {
                string devices;
                entry.GetAvailableDevices(out devices);
                serialNumber = devices.Split(',')[0];
            }

            DevicePlugin plugin = entry.CreatePlugin();
            PluginControler controller = plugin.GetControler();
            controller.SetLocalization("en-US");
            var window = new Window { Width = 1200, Height = 760 };
            controller.DeviceDroppedEvent += sn => window.Dispatcher.BeginInvoke(new Action(() => window.Title = sn + "  (disconnected)"));
            try
            {
                controller.Connect(serialNumber);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                plugin.Dispose();
                Application.Current.Shutdown();
                return;
            }

            string hardwareVersion;
            plugin.GetDeviceSDK().InvokeQueryAction("GetHardwareVersion", out hardwareVersion);
            window.Title = $"{serialNumber}  HW {hardwareVersion}";
            var topView = plugin.GetPluginUI().GetTopView();
            DockPanel.SetDock(topView, Dock.Top);
            var panel = new DockPanel();
            panel.Children.Add(topView);
            panel.Children.Add(plugin.GetPluginUI().GetMainView());
            window.Content = panel;
            window.Closed += (sender, e) =>
            {
                controller.Disconnect();
                plugin.Dispose();
            };
            window.Show();
        }
    }
}
