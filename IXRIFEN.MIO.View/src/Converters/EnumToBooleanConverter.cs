/*
 * Binds a checkable control to one enum value, passed as the converter parameter, in both
 * directions.
 */
using System;
using System.Windows.Data;

namespace IXRIFEN.MIO.View.Converters
{
    public class EnumToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns true only when the parameter is that enum value itself; a string parameter
            // never equals a boxed enum.
            return value == null ? null : (bool?)value.Equals(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unchecking returns Binding.DoNothing, so only the control being checked writes its
            // value to the source.
            return value.Equals(true) ? parameter : Binding.DoNothing;
        }
    }
}
