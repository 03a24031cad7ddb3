/*
 * Code-behind of the plug-in's main view, which binds to the MainContentViewModel passed in rather
 * than creating one itself.
 */
using System.Windows.Controls;
using Thorlabs.Device.Plugin.ViewModel;

namespace Thorlabs.Device.Plugin.View
{
    /// <summary>
    /// Interaction logic for MainContent.xaml
    /// </summary>
    public partial class MainContent : UserControl
    {
        public MainContent(MainContentViewModel viewModel)
        {
            InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
