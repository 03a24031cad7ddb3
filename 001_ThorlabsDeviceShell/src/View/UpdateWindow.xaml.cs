/*
 * Hosts the update dialog around an UpdateWindowViewModel that is created, bound as DataContext,
 * refreshed when the window loads and told to cancel its download when the window closes.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;
using Telerik.Windows.Controls;
using Thorlabs.Device.Shell.ViewModel;

namespace Thorlabs.Device.Shell.View
{
    public partial class UpdateWindow : RadWindow
    {
        /// <summary>
        /// Public field; the handlers below skip their calls if it is null.
        /// </summary>
        public UpdateWindowViewModel vm = null;

        public UpdateWindow()
        {
            vm = new UpdateWindowViewModel();

            this.InitializeComponent();

            this.DataContext = vm;

            this.Closed += UpdateWindow_Closed;
            this.Loaded += UpdateWindow_Loaded;
        }

        private void UpdateWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (vm != null)
            {
                vm.RefreshCommandExecute();
            }
        }

        private void UpdateWindow_Closed(object sender, WindowClosedEventArgs e)
        {
            if (vm != null)
            {
                vm.CancelDownload();
            }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            // Setting Handled stops the hyperlink from also navigating by itself.
            e.Handled = true;
        }
    }
}
