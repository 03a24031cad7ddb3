using System.Windows;

using Prism.Unity;

using Telerik.Windows.Controls;
using Thorlabs.Device.Plugin.View;
using Thorlabs.Device.Plugin.ViewModel;
using Thorlabs.Device.Shared.Localization;
using Thorlabs.PluginInterfaces;


namespace Thorlabs.Device.Plugin
{
    /// <summary>
    /// Declare a LCCPluginUI object, a Shell-like UI on which LCC25 can be rendered.
    /// </summary>
    public class LCCPluginUI : IPluginUI
    {
        /// <summary>
        /// The ribbon and main views are created lazily and cached, so each getter returns the same
        /// instance on every call.
        /// </summary>
        private RibbonContent ribbonContent;
        private MainContent mainContent;
        private MainContentViewModel _mainViewModel;

        // LCCPluginUI Constructor
        public LCCPluginUI()
        {
            // The main view model is built up front so the controller can reach it. The ribbon's
            // view model is built with its view, after Connect has registered the model and
            // sequence it works on.
            _mainViewModel = new MainContentViewModel();
        }

        // Implement PluginUI object. The LCC25 will be rendered on PluginUI on which
        //  controlling the LCC25 will be available.
        public FrameworkElement GetMainView()
        {
            if (this.mainContent == null)
            {
                // Bound to the view model from the constructor. LCCPluginController reads it back
                // through DataContext.
                this.mainContent = new MainContent(this._mainViewModel);
            }

            return this.mainContent;
        }

        public FrameworkElement GetTopView()
        {
            if (this.ribbonContent == null)
            {
                this.ribbonContent = new RibbonContent(new RibbonContentViewModel());
            }

            return this.ribbonContent;
        }
    }
}
