/*
 * Picks a brush colour from two bound values. Both values convert to integers: DarkBlue when they
 * are equal, and CornflowerBlue when they differ or when fewer than two values arrive. WPF's unset
 * marker is passed through unchanged.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace IXRIFEN.MIO.View.Converters
{
    public class MultiValConv : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // If any binding source has not produced a value yet, returning UnsetValue lets the
            // binding fall back instead of colouring from partial data.
            if (values.Any(x => x == DependencyProperty.UnsetValue))
            {
                return DependencyProperty.UnsetValue;
            }

            if (values == null)
            {
                return new SolidColorBrush() { Color = Colors.CornflowerBlue };
            }

            if (values.Count() < 2)
            {
                return new SolidColorBrush() { Color = Colors.CornflowerBlue };
            }


            bool equal = values[0].Equals(values[1]);
            // Both values must convert to Int32. For example, 3 and 3 give DarkBlue, while 5 and 2
            // or 2 and 5 both give CornflowerBlue.
            int v1 = System.Convert.ToInt32(values[0]);
            int v2 = System.Convert.ToInt32(values[1]);
            SolidColorBrush solidColorBrush = new SolidColorBrush();
            if (v2 < v1)
            {
                solidColorBrush.Color = Colors.CornflowerBlue;

            }
            else if (v2 == v1)
            {
                solidColorBrush.Color = Colors.DarkBlue;
            }
            else
            {
                solidColorBrush.Color = Colors.CornflowerBlue;
            }

            return solidColorBrush;
        }

        /// <summary>
        /// The converter is one-way, so binding back from the brush is rejected.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
