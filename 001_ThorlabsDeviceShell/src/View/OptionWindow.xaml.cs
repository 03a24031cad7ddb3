/*
 * Code-behind of the options dialog: the constructor fills the language list and the two colour
 * buttons from LocalizationManager and the saved settings; OK applies the language, saves both
 * choices and closes with DialogResult true; Cancel closes with false and changes nothing.
 */
namespace Thorlabs.Device.Shell.View
{
    using System.Windows;

    using Thorlabs.Device.Shared.Localization;
    using Thorlabs.Device.Shell.Properties;

    /// <summary>
    /// OptionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OptionWindow
    {
        private readonly LocalizationManager localizationManager = LocalizationManager.GetInstance();

        public OptionWindow()
        {
            this.InitializeComponent();
            this.LanguageComboBox.ItemsSource = this.localizationManager.Languages;
            this.LanguageComboBox.SelectedItem = this.localizationManager.CurrentLanguage;
            this.DarkRadioButton.IsChecked = Settings.Default.ColorStyle == "Dark";
            // Any stored value other than "Dark", the empty one included, shows as Light, so
            // exactly one of the two buttons starts checked.
            this.LightRadioButton.IsChecked = Settings.Default.ColorStyle != "Dark";
        }

        /// <summary>
        /// The language applies at once; the colour style is saved for the next start, when the
        /// bootstrapper applies it.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            var language = (string)this.LanguageComboBox.SelectedItem;
            // SetLanguage runs only on a real change, since each call notifies every listening
            // service and raises LanguageChangedEvent for all bound texts.
            if (language != this.localizationManager.CurrentLanguage)
            {
                this.localizationManager.SetLanguage(language);
            }

            // Saved even when unchanged, so the chosen language is stored for later starts.
            Settings.Default.Language = language;
            Settings.Default.ColorStyle = this.DarkRadioButton.IsChecked == true ? "Dark" : "Light";
            Settings.Default.Save();
            this.DialogResult = true;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
