/*
 * Carries copied Modbus queries together with their group and query numbers, and a flag telling
 * whether a whole group was copied.
 */
using System.Collections.ObjectModel;

namespace IXRIFEN.MIO.DataControl.Models.ModbusEditor
{
    public class CopyModbusGroupQuery
    {       
        public  bool IsGroupCopy { get; set; }
        public int GroupNo { get; set; }
        public int QueryNo { get; set; }
        public ObservableCollection<ModbusQuery> CopieddModbusQueries { get; set; }
    }
}
