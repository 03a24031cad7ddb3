using Thorlabs.Device.Plugin;
using Thorlabs.Device.Plugin.Common;
using Thorlabs.Device.Plugin.Localization;
using Thorlabs.Device.Plugin.Model;
using System;
using System.Runtime.Remoting.Channels;
using System.Windows;
using System.Windows.Ink;
using Prism.Commands;
using Thorlabs.PluginInterfaces;
using Thorlabs.Device.Plugin.ViewModel;
using Thorlabs.Device.Shared;
using Thorlabs.Device.Shared.Helper;
using Thorlabs.Device.Shared.Localization;

namespace Thorlabs.Device.Plugin
{
    /// <summary>
    /// Declare a LCCPluginController object, responsible for the external communication of LCC25 software
    /// </summary>
    public class LCCPluginController : PluginControler
    {
        /// <summary>
        /// Set only when the main view's DataContext is a MainContentViewModel; Connect, Disconnect
        /// and IsConnected all go through it.
        /// </summary>
        private MainContentViewModel mainViewModel;
        private LocalizationManager localizationManager;

        private PluginLocalizationService localizationService =
            PluginLocalizationService.GetInstance();

        // LCCPluginController Constructor
        public LCCPluginController(LCCPluginUI ui)
        {
            localizationManager = LocalizationManager.GetInstance();

            // GetMainView creates the main view on first call, so the view and its bound view
            // model exist before this lookup.
            mainViewModel = ui.GetMainView().DataContext as MainContentViewModel;
            if (mainViewModel != null)
            {
                // Back reference so the view model can reach this controller.
                mainViewModel.Controller = this;
            }
        }

        // Implements a Connect method, which can trigger the connection.
        //  Throws when the connection is unsuccessful.
        public override void Connect(string id)
        {
            // A negative result means failure. Zero or a positive result counts as success.
            int result = mainViewModel.Connect(id);
            if (result < 0)
            {
                // The message is localized in the plugin's current language.
                throw new Exception(localizationService.GetLocalizationString(
                    PluginLocalizationKey.ConnectFailed));
            }
        }

        // Implements a Disconnect method, which can terminate the connection.
        public override void Disconnect()
        {
            mainViewModel.Disconnect();
        }

        public override bool IsConnected()
        {
            return mainViewModel.IsConnected();
        }

        // Make plugin extensions on current language.
        public override void SetLocalization(string lanId)
        {
            // The language is only set when it differs, so repeated calls with the same id change
            // nothing.
            if (localizationManager.CurrentLanguage != lanId)
            {
                localizationManager.SetLanguage(lanId);
            }
        }
    }
}
