using IXRIFEN.MIO.View.Model;
using System;

namespace IXRIFEN.MIO.View.Design
{
    public class DesignDataService : IDataService
    {
        public void GetData(Action<DataItem, Exception> callback)
        {
            // Use this to create design time data

            var item = new DataItem("Welcome to MVVM Light [design]");
            // Calls back synchronously with a fixed design-time item and no error.
            callback(item, null);
        }
    }
}
