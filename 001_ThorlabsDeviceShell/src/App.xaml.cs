namespace Thorlabs.Device.Shell
{
    using System;
    using System.Windows;
    using System.Windows.Threading;

    using Infrastructure;

    using Unity;

    using Prism.Unity;

    using Telerik.Windows.Automation.Peers;

    using Thorlabs.Device.Shared.Helper;

    using Thorlabs.Device.Shell.Properties;

    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="App"/> class.
        /// </summary>
        public App()
        {
            // Set before InitializeComponent so the setting already applies to everything created
            // while App.xaml loads.
            AutomationManager.UseDefaultHelpText = false;
            this.InitializeComponent();
        }

        /// <summary>
        /// The on startup.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        protected override void OnStartup(StartupEventArgs e)
        {
            // Any exception while building and showing the shell is logged as fatal here, with its
            // stack trace, rather than propagating out of OnStartup, and the program then ends.
            try
            {
                var bootstrapper = new CustomBootstrapper();
                bootstrapper.Run();
            }
            catch (Exception ex)
            {
                LogHelper.Fatal(ex.ToString());
                Shutdown();
            }
        }

    }
}
