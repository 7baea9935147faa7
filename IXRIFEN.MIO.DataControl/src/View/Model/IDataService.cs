using System;


namespace IXRIFEN.MIO.View.Model
{
    /// <summary>
    /// Supplies a data item asynchronously through a callback.
    /// </summary>
    public interface IDataService
    {
        /// <summary>
        /// Call Back for Get Data
        /// </summary>
        /// <param name="callback"></param>
        void GetData(Action<DataItem, Exception> callback);
    }
}
