namespace IXRIFEN.MIO.Infrastructure
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>
    /// list extensions
    /// </summary>
    public static class ListExtensions
    {
        /// <summary>
        /// Convert to observavle collection
        /// </summary>
        /// <typeparam name="T">Object Type</typeparam>
        /// <param name="enumerable">enumeration</param>
        /// <returns>observable collection</returns>
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> enumerable)
        {
            var col = new ObservableCollection<T>();
            // Items are copied in the order they are enumerated; a null source throws
            // NullReferenceException.
            foreach (var cur in enumerable)
            {
                col.Add(cur);
            }

            return col;
        }
    }
}
