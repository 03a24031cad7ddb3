/*
 * Code-behind of the support window, which binds its view to a new SupportWindowViewModel made for
 * each window.
 */
namespace Thorlabs.Device.Shell.View
{
    using Thorlabs.Device.Shell.ViewModel;

    /// <summary>
    /// SupportWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SupportWindow
    {
        public SupportWindow()
        {
            this.InitializeComponent();
            this.DataContext = new SupportWindowViewModel();
        }
    }
}
