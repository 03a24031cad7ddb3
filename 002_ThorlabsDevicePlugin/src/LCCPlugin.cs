using Unity;
using CommonServiceLocator;
using Thorlabs.Device.Plugin.Localization;
using Thorlabs.Device.Plugin.Model;
using Thorlabs.Device.Shared;
using Thorlabs.Device.Shared.Localization;
using Thorlabs.PluginInterfaces;

namespace Thorlabs.Device.Plugin
{
    /// <summary>
    /// Declare a LCCPlugin object, LCCPlugin is a special implementation class for the DevicePlugin interface.
    /// </summary>
    public class LCCPlugin : DevicePlugin
    {
        /// <summary>
        /// Static, so the mode of the most recently constructed plugin applies to the whole
        /// process.
        /// </summary>
        public static bool IsStandAlone = true;
        private LCCPluginController controller;
        private LCCPluginUI ui;
        private LCCSDK sdk;

        // Initialization
        public LCCPlugin(bool isStandAlone)
        {
            LCCPlugin.IsStandAlone = isStandAlone;
            // The working and install directories are set before Init. Init sets them again when
            // it ends.
            PluginExtension.SetWorkDirectory(isStandAlone);
            PluginExtension.Init(isStandAlone);
            // Resolved after Init, which in hosted mode runs the bootstrapper that provides
            // ServiceLocator.Current.
            IUnityContainer container = ServiceLocator.Current.GetInstance<IUnityContainer>();
            var dataService = new LCCDataService();
            // Registered as an instance, so anything resolving LCCDataService from this container
            // gets the same object the SDK uses.
            container.RegisterInstance<LCCDataService>(dataService);
            // The UI must exist before the controller, because the controller's constructor reads
            // the UI's main view.
            this.ui = new LCCPluginUI();
            this.controller = new LCCPluginController(this.ui);
            this.sdk = new LCCSDK(dataService);
        }


        // Implement Disposable interface to release resources.
        public override void Dispose()
        {
            // Resets only the global resources; the connection is not touched here.
            PluginExtension.Dispose();
        }

        // Implement DevicePlugin interface to make LCC25 available for third part application.
        //  GetControler method provide express functionality to manage LCC25.
        public override PluginControler GetControler()
        {
            return this.controller;
        }

        // Implement DevicePlugin interface to make LCC25 available for third part application.
        //  GetDeviceSDK method provide capability to third part application.
        public override DeviceSDK GetDeviceSDK()
        {
            return this.sdk;
        }

        // Implement DevicePlugin interface to make LCC25 available for third part application.
        //  GetPluginUI method provide visualization interface.
        public override IPluginUI GetPluginUI()
        {
            return this.ui;
        }
    }
}
