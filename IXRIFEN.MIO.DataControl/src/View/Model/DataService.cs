/*
 * Supplies a fixed DataItem to the callback synchronously, always with a null exception.
 */
using System;

namespace IXRIFEN.MIO.View.Model
{
    public class DataService : IDataService
    {
        public void GetData(Action<DataItem, Exception> callback)
        {
            var item = new DataItem("Welcome to MVVM Light");
            callback(item, null);
        }
    }
}
