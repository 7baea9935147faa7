using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace IXRIFEN.MIO.View.Converters
{
    /// <summary>
    /// Shows the panel of one calibration step: Visible when the bound step number (StepCount) equals the
    /// ConverterParameter, Collapsed otherwise.
    /// </summary>
    public class StepToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToString(value, CultureInfo.InvariantCulture) == System.Convert.ToString(parameter, CultureInfo.InvariantCulture)
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
