/*
 * A WPF binding converter that negates bool values both ways, so one flag can drive its opposite
 * in the view.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Thorlabs.Device.Shared.Converter
{
    public class ReverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
                return !(bool)value;
            // Null or any other non-bool input gives false rather than throwing.
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
                return !(bool)value;
            return false;
        }
    }
}
