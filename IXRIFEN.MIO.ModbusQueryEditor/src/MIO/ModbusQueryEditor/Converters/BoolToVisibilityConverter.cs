/*
 * Converts between bool and WPF Visibility for data bindings. True maps to Visible, and false maps
 * to Collapsed unless the binding passes a Visibility as the converter parameter. Converting back,
 * only Visible gives true. Any other value type or target type throws ArgumentException.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace IXRIFEN.MIO.ModbusQueryEditor.Converters
{
    [ValueConversion(typeof(Boolean), typeof(Visibility))]
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool && targetType == typeof(Visibility))
            {
                if ((bool)value) return Visibility.Visible;
                // A Visibility parameter replaces Collapsed for false, e.g. value false with
                // parameter Hidden returns Hidden.
                if (parameter != null && parameter is Visibility) return parameter;
                return Visibility.Collapsed;
            }

            throw new ArgumentException("Invalid argument/return type. Expected argument: bool and return type: Visibility");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Visibility && targetType == typeof(Boolean))
            {
                // Hidden and Collapsed both map back to false, so a false-to-Hidden mapping does
                // not round-trip to anything but false.
                if ((Visibility)value == Visibility.Visible) return true;
                return false;
            }

            throw new ArgumentException("Invalid argument/return type. Expected argument: Visibility and return type: bool");
        }
    }
}
