/*
 * Turns a MessageTypes value into a coloured message icon bitmap loaded from the application's
 * Assets resources, for one-way display; ConvertBack is not supported.
 */
using IXRIFEN.MIO.Infrastructure;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace IXRIFEN.MIO.View.Converters
{
    public class MessageTypeToImageConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws if the bound value is null or not a MessageTypes.
            MessageTypes messageType = (MessageTypes)value;

            Uri uri = null;

            try
            {
                switch (messageType)
                {
                    case MessageTypes.Information:
                        // Pack URIs address resources compiled into the application assembly.
                        uri = new Uri("pack://application:,,,/Assets/Message_Green.png");
                        break;
                    case MessageTypes.Error:
                        uri = new Uri("pack://application:,,,/Assets/Message_Red.png");
                        break;
                    case MessageTypes.Warning:
                        uri = new Uri("pack://application:,,,/Assets/Message_Yellow.png");
                        break;
                }

                // Any value other than the three cased ones leaves uri null, and the BitmapImage
                // constructor then throws ArgumentNullException.
                return new BitmapImage(uri) { CacheOption = BitmapCacheOption.None } ;
            }
            catch (Exception)
            {

                throw;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
