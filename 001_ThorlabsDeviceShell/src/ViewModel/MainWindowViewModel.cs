/*
 * Drives the main window. It connects and disconnects devices through the shared CommonServices
 * instance, opens the options, update, support, help and device-selection dialogs, and exposes
 * ribbon appearance values read from AppearanceConfiguration. One serial-number field records the
 * device this shell treats as connected, and the connect, close and lost-connection paths read or
 * reset it together with IsConnected. IsConnected in turn picks the connect button's localization
 * key, which the window watches to relabel the button. Status-bar text and lost-connection notices
 * arrive through the event aggregator on the UI thread.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using CommonServiceLocator;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.RibbonView;
using Thorlabs.Device.Plugin.Model;
using Thorlabs.Device.Shared;
using Thorlabs.Device.Shared.Common;
using Thorlabs.Device.Shared.Helper;
using Thorlabs.Device.Shell.Infrastructure;
using Thorlabs.Device.Shell.Localization;
using Thorlabs.Device.Shell.View;

namespace Thorlabs.Device.Shell.ViewModel
{
    public class MainWindowViewModel : BindableBase
    {
        private CommonServices commonServices = CommonServices.GetInstance();
        private static readonly LocalizationService localizationService = LocalizationService.GetInstance();

        private string statusBar = "";
        /// <summary>
        /// Starts as Connect, matching the initial false of IsConnected.
        /// </summary>
        private ShellLocalizationKey connectButtonLocalizationKind = ShellLocalizationKey.ConnectRibbonButton;
        /// <summary>
        /// Serial number of the device connected in single-connection mode; it is set before each
        /// connect attempt and used by both disconnect paths.
        /// </summary>
        private string _serialNumber;
        private bool _isConnected;
        private IEventAggregator _eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
        /// <summary>
        /// Cleared after the first Loaded, so later Loaded events do not attempt another
        /// auto-connect.
        /// </summary>
        private bool _firstLoaded = true;
        public ICommand ConnectionCommand { get; private set; }
        public ICommand SWOptionsCommand { get; private set; }
        public ICommand SWUpdateCommand { get; private set; }
        public ICommand SupportCommand { get; private set; }
        public ICommand HelpCommand { get; private set; }
        public ICommand ClosingCommand { get; private set; }
        public ICommand WindowLoadedCommand { get; private set; }
        /// <summary>
        /// The view shows this key's text on the connect button, and IsConnected keeps it in step.
        /// </summary>
        public ShellLocalizationKey ConnectButtonLocalizationKind
        {
            get { return connectButtonLocalizationKind; }
            set { SetProperty(ref connectButtonLocalizationKind, value); }
        }

        public Telerik.Windows.Controls.RibbonView.ButtonSize RibbonButtonSize
        {
            get
            {
                // Large ribbon buttons carry text; without text the small size is used, and the
                // window shrinks their images to RibbonIconSize.
                if (AppearanceConfiguration.IsButtonTextDisplay)
                    return Telerik.Windows.Controls.RibbonView.ButtonSize.Large;
                else
                    return Telerik.Windows.Controls.RibbonView.ButtonSize.Small;
            }
        }

        public bool IsMenuDisplay
        {
            get { return AppearanceConfiguration.IsMenuDisplay; }
        }

        public int RibbonHeight
        {
            get { return AppearanceConfiguration.RibbonHeight; }
        }

        public int ButtonSize
        {
            get { return AppearanceConfiguration.RibbonButtonSize; }
        }

        public int IconSize
        {
            get { return AppearanceConfiguration.RibbonIconSize; }
        }

        public string StatusBar
        {
            get { return statusBar; }
            set { SetProperty(ref statusBar, value); }
        }

        public bool IsConnected
        {
            get
            {
                return _isConnected;
            }
            set
            {
                SetProperty(ref _isConnected, value);
                // The key follows the flag: true shows Disconnect and false shows Connect, and the
                // window relabels the button when the key changes.
                if (value)
                {
                    ConnectButtonLocalizationKind = ShellLocalizationKey.DisconnectRibbonButton;
                }
                else
                {
                    ConnectButtonLocalizationKind = ShellLocalizationKey.ConnectRibbonButton;
                }
            }
        }

        public MainWindowViewModel()
        {
            ConnectionCommand = new DelegateCommand(ConnectionCommandExecute, ConnectionCommandCanExecute);
            SWOptionsCommand = new DelegateCommand<StackPanel>(SWOptionsCommandExecute, SWOptionsCommandCanExecute);
            SWUpdateCommand = new DelegateCommand(SWUpdateCommandExecute, SWUpdateCommandCanExecute);
            SupportCommand = new DelegateCommand(SupportCommandExecute, SupportCommandCanExecute);
            HelpCommand = new DelegateCommand(HelpCommandExecute, HelpCommandCanExecute);
            ClosingCommand = new DelegateCommand(ClosingCommandExecute);
            WindowLoadedCommand = new DelegateCommand(WindowLoadedCommandExecute);

            // Appearance settings are applied before the window assigns this model as its
            // DataContext and reads the ribbon values through bindings.
            AppearanceConfiguration.SetRibbonAppearance(ThorlabsProduct.IsStandardRibbonButton);
            AppearanceConfiguration.SetShowHideMenu(ThorlabsProduct.IsShowMenu);
            // Both handlers run on the UI thread because they change bound properties and, on
            // disconnect, open a dialog.
            _eventAggregator.GetEvent<DeviceDisconnectedEvent>().Subscribe(OnDeviceDisconnected, ThreadOption.UIThread);
            _eventAggregator.GetEvent<StatusBarUpdateEvent>().Subscribe(StatusBarUpdate, ThreadOption.UIThread);
        }

        private void StatusBarUpdate(string obj)
        {
            StatusBar = obj;
        }

        private void WindowLoadedCommandExecute()
        {
            if (_firstLoaded)
            {
                // Auto-connect on first show: IsConnected ends true only when exactly one device
                // is listed and connecting to it succeeds.
                IsConnected = ConnectOneDevice();
                _firstLoaded = false;
            }
        }
        /// <summary>
        /// Returns true only when a single listed device connects. With zero devices, or two or
        /// more, it returns false without trying; for example, two listed devices leave the caller
        /// to ask the user which one to use.
        /// </summary>
        private bool ConnectOneDevice()
        {
            bool isSucceed = false;
            var deviceinfos = commonServices.GetAllDevicesDetailList();
            if (deviceinfos.Count == 1)
            {
                _serialNumber = deviceinfos[0].SerialNumber;
                isSucceed = commonServices.ConnectDevice(_serialNumber, false);
            }
            return isSucceed;
        }
        private void OnDeviceDisconnected(string sn)
        {
            // Tells the user the link was lost, with the dialog owned by the application's main
            // window.
            RadWindow.Alert(new DialogParameters()
            {
                Content = new TextBlock
                {
                    FontSize = 14,
                    Text = localizationService.GetLocalizationString(ShellLocalizationKey.ConnectLost),
                    TextWrapping = TextWrapping.Wrap,
                    Width = 250,
                    VerticalAlignment = VerticalAlignment.Center,
                },
                Owner = System.Windows.Application.Current.MainWindow,
                Header = localizationService.GetLocalizationString(ShellLocalizationKey.Alert),
                OkButtonContent = localizationService.GetLocalizationString(ShellLocalizationKey.OK),
            });
            LogHelper.Info(sn + "  connct lost!");
            // Disconnects the device the event reports lost.
            commonServices.DisconnectDevice(sn);
            // Marks the shell disconnected, so the next click on the button starts a new
            // connection rather than a disconnect.
            IsConnected= false;
        }

        private void ClosingCommandExecute()
        {
            // Only a connection this model recorded is closed, using the serial number from its
            // last connect attempt.
            if (IsConnected)
            {
                commonServices.DisconnectDevice(_serialNumber);
                IsConnected = false;
            }
        }
        private void ConnectionCommandExecute()
        {
            // In single-connection mode the button acts as a toggle; in multi-connection mode it
            // only opens the selection dialog and leaves IsConnected untouched.
            if (!ThorlabsProduct.IsAllowMultiConnection)
            {
                if (IsConnected)
                {
                    commonServices.DisconnectDevice(_serialNumber);
                    IsConnected = false;
                }
                else
                {
                    // Connect directly if only one device is connected
                    if (ConnectOneDevice())
                    {
                        IsConnected = true;
                    }
                    else
                    {
                        // Display a dialog for user to select which device should be connected
                        var selectDeviceWindow = new SelectDeviceWindow() { Owner = System.Windows.Application.Current.MainWindow };
                        // Reached both when no devices or several devices are listed and when the
                        // single listed device fails to connect; a cancelled or closed dialog
                        // leaves the shell disconnected.
                        var dialogResult = selectDeviceWindow.ShowDialog();
                        if (dialogResult == true)
                        {
                            _serialNumber = selectDeviceWindow.SerialNumber;
                            // IsConnected takes the result of the connect call, so a failed
                            // connection keeps the button on Connect.
                            IsConnected = commonServices.ConnectDevice(_serialNumber, true);
                        }
                    }
                }
            }
            else
            {
                var selectDeviceWindow = new SelectDeviceWindow() { Owner = System.Windows.Application.Current.MainWindow };
                selectDeviceWindow.ShowDialog();
            }
        }

        private bool ConnectionCommandCanExecute()
        {
            return true;
        }

        private void SWOptionsCommandExecute(StackPanel sp)
        {
            var optionWindow = new OptionWindow() { Owner = System.Windows.Application.Current.MainWindow };
            optionWindow.ShowDialog();

            // The text-display setting is read after the dialog closes; when text is off, the
            // small-button icons in the passed ribbon panel are resized again.
            if (!AppearanceConfiguration.IsButtonTextDisplay)
            {
                ChangeImageSizeOfSmallButton(sp);
            }
        }

        private bool SWOptionsCommandCanExecute(StackPanel sp)
        {
            return true;
        }

        private void SWUpdateCommandExecute()
        {
            var updateWindow = new UpdateWindow() { Owner = System.Windows.Application.Current.MainWindow };
            updateWindow.ShowDialog();
        }

        private bool SWUpdateCommandCanExecute()
        {
            return true;
        }

        private void SupportCommandExecute()
        {
            var supportWindow = new SupportWindow() { Owner = System.Windows.Application.Current.MainWindow };
            supportWindow.ShowDialog();
        }

        private bool SupportCommandCanExecute()
        {
            return true;
        }

        private void HelpCommandExecute()
        {
            var helpWindow = new HelpWindow() { Owner = System.Windows.Application.Current.MainWindow };
            helpWindow.ShowDialog();
        }

        private bool HelpCommandCanExecute()
        {
            return true;
        }

        /// <summary>
        /// Makes each ribbon button under the panel that has a small image show that image at
        /// RibbonIconSize square, stretched to fill. It searches the visual tree, so the buttons
        /// must already be built, and First throws if a matching button has no Image child yet.
        /// </summary>
        public void ChangeImageSizeOfSmallButton(StackPanel sp)
        {
            var buttons = sp.ChildrenOfType<RadRibbonButton>().Where(btn => btn.SmallImage != null);
            foreach (var btn in buttons)
            {
                if (btn != null)
                {
                    Image img = btn.ChildrenOfType<Image>().First();
                    img.Stretch = Stretch.Fill;
                    img.Width = AppearanceConfiguration.RibbonIconSize;
                    img.Height = AppearanceConfiguration.RibbonIconSize;
                }
            }
        }
    }
}
