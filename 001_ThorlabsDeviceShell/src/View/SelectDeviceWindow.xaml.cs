namespace Thorlabs.Device.Shell.View
{
    using System.Windows;
    using System.Windows.Input;

    using Telerik.Windows.Controls;

    using Thorlabs.Device.Shared.Common;

    /// <summary>
    /// SelectDeviceWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SelectDeviceWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectDeviceWindow"/> class.
        /// </summary>
        public SelectDeviceWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the serial number.
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// The rad grid view_ mouse double click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void RadGridView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double click with no selected row is ignored and the dialog stays open.
            if (this.Grid.SelectedItem == null)
            {
                return;
            }

            // SerialNumber is stored before DialogResult is set, so a caller seeing true can read
            // it.
            this.SerialNumber = (this.Grid.SelectedItem as DeviceDetail).SerialNumber;
            this.DialogResult = true;
            this.Close();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // OK with no selection closes the dialog as cancelled. SerialNumber keeps whatever
            // value it had.
            if (this.Grid.SelectedItem == null)
            {
                this.DialogResult = false;
                this.Close();
                return;
            }
            this.SerialNumber = (this.Grid.SelectedItem as DeviceDetail).SerialNumber;
            this.DialogResult = true;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancel never changes SerialNumber.
            this.DialogResult = false;
            this.Close();
        }
    }
}
