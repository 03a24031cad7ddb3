/*
 * Code-behind of the plug-in's ribbon view, which binds to the RibbonContentViewModel passed in
 * rather than creating one itself.
 */
using System.Windows.Controls;
using Thorlabs.Device.Plugin.ViewModel;

namespace Thorlabs.Device.Plugin.View
{
    /// <summary>
    /// Interaction logic for RibbonContent.xaml
    /// </summary>
    public partial class RibbonContent : UserControl
    {
        public RibbonContent(RibbonContentViewModel viewModel)
        {
            InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
