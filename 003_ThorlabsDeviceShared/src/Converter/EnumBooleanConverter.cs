using System;
using System.Windows;
using System.Windows.Data;

namespace Thorlabs.Device.Shared.Converter
{
    using System.Globalization;

    /// <summary>
    /// IValueConverter for binding the Enum with RadioButton or other sources
    /// </summary>
    public class EnumBooleanConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Converts enum to boolean values.
        /// </summary>
        /// <param name="value">The value always represents current enum value</param>
        /// <param name="targetType">The type of the target.</param>
        /// <param name="parameter">The parameter always represents target enum value</param>
        /// <param name="culture">The culture.</param>
        /// <returns>
        /// If parameter is equal to value, this property returns True,
        /// otherwise, false.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must be the enum member's name as a string; anything else gives
            // UnsetValue, so the binding uses its fallback.
            var parameterString = parameter as string;

            if (parameterString == null)
            {
                return DependencyProperty.UnsetValue;
            }

            // A bound value that is not a defined member, such as an out-of-range number cast to
            // the enum, also gives UnsetValue.
            if (!Enum.IsDefined(value.GetType(), value))
            {
                return DependencyProperty.UnsetValue;
            }

            // The name is parsed against the bound value's own enum type, so the parameter must
            // name a member of that type.
            object parameterValue = Enum.Parse(value.GetType(), parameterString);

            return parameterValue.Equals(value);
        }

        /// <summary>
        /// Converts boolean value to enum
        /// </summary>
        /// <param name="value">if value is True, converts to enum.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var b = (bool)value;
            // An unchecked radio button writes nothing back. Only the button that turns true sets
            // the source, so its siblings cannot overwrite the choice.
            if (!b)
            {
                return Binding.DoNothing;
            }

            var parameterString = parameter as string;
            if (parameterString == null)
            {
                return DependencyProperty.UnsetValue;
            }

            // targetType is the enum type of the source property.
            return Enum.Parse(targetType, parameterString);
        }

        #endregion
    }
}
