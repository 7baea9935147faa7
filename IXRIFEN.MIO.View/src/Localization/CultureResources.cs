using System.Globalization;
using IXRIFEN.MIO.View.Properties;

namespace IXRIFEN.MIO.View.Localization
{
    /// <summary>
    /// Switches the culture the application's resource strings are read in.
    /// </summary>
    public static class CultureResources
    {
        public static void ChangeCulture(CultureInfo culture)
        {
            Resources.Culture = culture;
        }
    }
}
