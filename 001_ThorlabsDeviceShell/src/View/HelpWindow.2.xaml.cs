namespace Thorlabs.Device.Shell.View
{
    using System.Diagnostics;
    using System.IO;
    using System.Windows.Navigation;

    using Telerik.Windows.Controls;

    /// <summary>
    /// HelpWindow.xaml 的交互逻辑
    /// </summary>
    public partial class HelpWindow : RadWindow
    {
        /// <summary>
        /// These are appended to the base directory, which ends in a separator, giving
        /// "&lt;base&gt;\..\Sample\...", one level above the application folder.
        /// </summary>
        private string ManualFile = @"..\Sample\LCC25 SDK Manual.pdf";

        private string CPPSDKFolder = @"..\Sample\Thorlabs_LCC25_C++SDK";
        private string LabViewSDKFolder = @"..\Sample\Thorlabs_LCC25_LabVIEWSDK";
        private string PythonSDKFolder = @"..\Sample\Thorlabs_LCC25_PythonSDK";

        private string LicenseFolder = @"..\License";

        /// <summary>
        /// Initializes a new instance of the <see cref="HelpWindow"/> class.
        /// </summary>
        public HelpWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The hyperlink_ request navigate.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Hands the address to the operating system so it opens in the default handler.
            // Handled stops further navigation.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void Hyperlink_OpenFolder(object sender, RequestNavigateEventArgs e)
        {
            var dir = System.AppDomain.CurrentDomain.BaseDirectory;
            // The link's target is a key such as "Manual" or "License", not a real address.
            switch (e.Uri.ToString())
            {
                // The manual opens only if the file exists. Unlike the folders, there is no
                // fallback.
                case "Manual":
                    dir = dir + this.ManualFile;
                    if (File.Exists(dir))
                    {
                        Process.Start(new ProcessStartInfo(dir));
                    }
                    return;
                case "CPPSDK":
                    dir = dir + this.CPPSDKFolder;
                    break;
                case "LabViewSDK":
                    dir = dir + this.LabViewSDKFolder;
                    break;
                case "PythonSDK":
                    dir = dir + this.PythonSDKFolder;
                    break;
                case "License":
                    dir = dir + this.LicenseFolder;
                    break;
                // An unknown key leaves dir as the base directory itself.
                default:
                    break;
            }

            // A missing folder opens the application base directory instead.
            if (System.IO.Directory.Exists(dir))
            {
                Process.Start(new ProcessStartInfo(dir));
            }
            else
            {
                Process.Start(new ProcessStartInfo(System.AppDomain.CurrentDomain.BaseDirectory));
            }
        }
    }
}
