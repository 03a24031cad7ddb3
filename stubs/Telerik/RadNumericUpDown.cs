// Stand-in for the Telerik UI for WPF library (not available here): only the members this program calls.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    /// <summary>A text field holding a number: the text is parsed into Value on Enter or when focus leaves.</summary>
    public class RadNumericUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(double?), typeof(RadNumericUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnDisplayChanged));

        public static readonly DependencyProperty NumberDecimalDigitsProperty = DependencyProperty.Register(
            nameof(NumberDecimalDigits), typeof(int), typeof(RadNumericUpDown),
            new FrameworkPropertyMetadata(2, OnDisplayChanged));

        public RadNumericUpDown()
        {
            UpdateText();
        }

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public int NumberDecimalDigits
        {
            get { return (int)GetValue(NumberDecimalDigitsProperty); }
            set { SetValue(NumberDecimalDigitsProperty, value); }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                Commit();
            base.OnPreviewKeyDown(e);
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            Commit();
            base.OnLostKeyboardFocus(e);
        }

        private static void OnDisplayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RadNumericUpDown)d).UpdateText();
        }

        private void Commit()
        {
            double parsed;
            if (double.TryParse(Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out parsed))
                SetCurrentValue(ValueProperty, (double?)parsed);
            UpdateText(); // shows the parsed value formatted, or restores the old one for invalid text
        }

        private void UpdateText()
        {
            double? value = Value;
            int digits = NumberDecimalDigits < 0 ? 0 : NumberDecimalDigits;
            Text = value.HasValue ? value.Value.ToString("F" + digits, CultureInfo.CurrentCulture) : string.Empty;
        }
    }
}
