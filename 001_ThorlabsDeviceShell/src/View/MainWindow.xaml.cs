/*
 * Hosts the main shell window. It creates its own MainWindowViewModel and binds to it, and it
 * forwards the window's Loaded and Closed events to that model's commands. When a connect event
 * arrives on the UI thread, it swaps the plugin-supplied tool and main views in or out. The
 * connect button's caption follows the model's localization key and the current language. The
 * button image, the window header and the ribbon icon sizes are updated here on each connect or
 * disconnect.
 */
using Prism.Events;
using Telerik.Windows.Controls;
using Thorlabs.Device.Shared.Common;
using Thorlabs.Device.Shell.ViewModel;
using Thorlabs.Device.Shared;
using Thorlabs.Device.Shell.Infrastructure;
using System.Windows;
using Thorlabs.Device.Shell.Localization;
using Thorlabs.Device.Shared.Localization;

namespace Thorlabs.Device.Shell.View
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : RadWindow
    {
        private MainWindowViewModel vm;
        /// <summary>
        /// Shared by every window instance; used only to turn the view model's key into button
        /// text.
        /// </summary>
        private static readonly LocalizationService localizationService = LocalizationService.GetInstance();
        public MainWindow(EventAggregator eventAggregator)
        {
            InitializeComponent();
            // The handler receives a device on connect and null on disconnect;
            // ThreadOption.UIThread lets it touch controls directly.
            eventAggregator.GetEvent<ConnectDeviceEvent>().Subscribe(OnDeviceConnected, ThreadOption.UIThread);
            this.Header = ThorlabsProduct.ProductShortDisplayName;
            vm = new MainWindowViewModel();
            this.DataContext = vm;
            // Loaded can fire more than once for a window; the view model's first-load flag limits
            // the auto-connect to the first time.
            this.Loaded += (_, __) => vm.WindowLoadedCommand.Execute(null);
            // Closing the window disconnects the current device if the view model still reports a
            // connection.
            this.Closed += (_, __) => vm.ClosingCommand.Execute(null);
            // The connect button's text is that of the view model's key, in the current language.
            vm.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(vm.ConnectButtonLocalizationKind)) ShowConnectButtonText(); };
            // A language switch relabels the button with the same key in the new language.
            LocalizationManager.GetInstance().LanguageChangedEvent += (_, __) => ShowConnectButtonText();
            // Sets the initial caption, since neither handler above has fired yet.
            ShowConnectButtonText();
        }

        private void ShowConnectButtonText()
        {
            connectButton.Text = localizationService.GetLocalizationString(vm.ConnectButtonLocalizationKind);
        }

        private void OnDeviceConnected(DeviceDetail device)
        {
            // A null device means nothing is connected: both content areas are cleared and the
            // plain link image returns.
            if (device != null)
            {
                // The plugin supplies both the ribbon tool view and the main view. Once they are
                // shown, the connect button switches to its disconnect image.
                ToolContent.Content = device.Plugin.GetPluginUI().GetTopView();
                MainContent.Content = device.Plugin.GetPluginUI().GetMainView();
                connectButton.LargeImage = this.Resources["Link_Broken_OutlineDrawingImage"] as System.Windows.Media.ImageSource;
                connectButton.SmallImage = this.Resources["Link_Broken_OutlineDrawingImage"] as System.Windows.Media.ImageSource;
            }
            else
            {
                ToolContent.Content = null;
                MainContent.Content = null;
                connectButton.LargeImage = this.Resources["Link_OutlineDrawingImage"] as System.Windows.Media.ImageSource;
                connectButton.SmallImage = this.Resources["Link_OutlineDrawingImage"] as System.Windows.Media.ImageSource;
            }

            // Only in single-connection mode does the header name one device; for example, serial
            // S1 with hardware version A gives "<short name> - S1  HW A".
            if (!ThorlabsProduct.IsAllowMultiConnection)
            {
                if (device != null)
                {
                    string hardwareVersion;
                    // The hardware version is read through the plugin SDK's named query, and
                    // whatever it writes to the out string goes into the header.
                    device.Plugin.GetDeviceSDK().InvokeQueryAction("GetHardwareVersion", out hardwareVersion);
                    this.Header = $"{ThorlabsProduct.ProductShortDisplayName} - {device.SerialNumber}  HW {hardwareVersion}";
                }
                else
                {
                    this.Header = ThorlabsProduct.ProductShortDisplayName;
                }
            }

            if (!AppearanceConfiguration.IsButtonTextDisplay)
            {
                // Queued at Background priority so it runs after pending layout and rendering,
                // when the newly set views have their visual children in place for the image
                // search.
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    vm.ChangeImageSizeOfSmallButton(RibbonStackPanel);

                }), System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Also resizes icons when the ribbon panel first loads, so they are sized before any
        /// device connects.
        /// </summary>
        private void RibbonStackPanel_Loaded(object sender, RoutedEventArgs e)
        {
            if (!AppearanceConfiguration.IsButtonTextDisplay)
            {
                System.Windows.Controls.StackPanel sp = sender as System.Windows.Controls.StackPanel;
                vm.ChangeImageSizeOfSmallButton(sp);
            }
        }
    }
}
