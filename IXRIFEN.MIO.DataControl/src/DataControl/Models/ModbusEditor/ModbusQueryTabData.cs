using IXRIFEN.MIO.DataControlLogic.Models;
using System.Collections.ObjectModel;

namespace IXRIFEN.MIO.DataControl.Models.ModbusEditor
{
    /// <summary>
    /// What the query tab loads for a module: its stored query strings, the module and the project detail.
    /// </summary>
    public class ModbusQueryTabData
    {
        public ObservableCollection<mddQueryData> QueryParameter { get; set; }

        public IOModuleModel IOModule { get; set; }

        public ProjectDetail SelectedProjectDetail { get; set; }
    }
}
