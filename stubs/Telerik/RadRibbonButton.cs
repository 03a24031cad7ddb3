// Stand-in for the Telerik UI for WPF library (not available here): only the members this program calls.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls.RibbonView;

namespace Telerik.Windows.Controls
{
    /// <summary>A button showing an image and, when large, a text under it.</summary>
    public class RadRibbonButton : Button
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(RadRibbonButton), new PropertyMetadata(null, OnLookChanged));

        public static readonly DependencyProperty LargeImageProperty = DependencyProperty.Register(
            nameof(LargeImage), typeof(ImageSource), typeof(RadRibbonButton), new PropertyMetadata(null, OnLookChanged));

        public static readonly DependencyProperty SmallImageProperty = DependencyProperty.Register(
            nameof(SmallImage), typeof(ImageSource), typeof(RadRibbonButton), new PropertyMetadata(null, OnLookChanged));

        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register(
            nameof(Size), typeof(ButtonSize), typeof(RadRibbonButton), new PropertyMetadata(ButtonSize.Large, OnLookChanged));

        private readonly Image _image = new Image { HorizontalAlignment = HorizontalAlignment.Center };
        private readonly TextBlock _text = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center };

        public RadRibbonButton()
        {
            var panel = new StackPanel();
            panel.Children.Add(_image);
            panel.Children.Add(_text);
            Content = panel;
            UpdateLook();
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public ImageSource LargeImage
        {
            get { return (ImageSource)GetValue(LargeImageProperty); }
            set { SetValue(LargeImageProperty, value); }
        }

        public ImageSource SmallImage
        {
            get { return (ImageSource)GetValue(SmallImageProperty); }
            set { SetValue(SmallImageProperty, value); }
        }

        public ButtonSize Size
        {
            get { return (ButtonSize)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        private static void OnLookChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RadRibbonButton)d).UpdateLook();
        }

        /// <summary>
        /// This stub only switches between the large image with text under it and the small image
        /// alone; Telerik's ButtonSize also has Medium, which shows the small image with the text
        /// beside it.
        /// </summary>
        private void UpdateLook()
        {
            ButtonSize size = Size;
            _image.Source = size == ButtonSize.Small ? SmallImage : LargeImage;
            _text.Text = Text;
            _text.Visibility = size == ButtonSize.Large ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
