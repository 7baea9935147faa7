using System;

namespace IXRIFEN.MIO.Infrastructure
{
    /// <summary>
    /// Enum Extension Methods
    /// </summary>
    public static class EnumExtensionMethods
    {
        /// <summary>
        /// Get Enum Description
        /// </summary>
        /// <param name="enumValue">Enum Value</param>
        /// <returns>Enum Description</returns>
        public static string GetEnumDescription(this Enum enumValue)
        {
            // GetField returns null for a value that is not a single named member, such as a
            // combination of flags, so the call chain then throws NullReferenceException.
            System.ComponentModel.DescriptionAttribute[] attributes = (System.ComponentModel.DescriptionAttribute[])enumValue.GetType().GetField(enumValue.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
            // With no Description attribute the member name is returned, e.g. "IX".
            return attributes.Length > 0 ? attributes[0].Description : enumValue.ToString();
        }
    }
}
