/*
 * Root contract of a Modbus import or export, holding the slave devices, queries and settings in
 * that element order; a collection missing from the input stays null.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace IXRIFEN.MIO.DataControl.Models.ModbusEditor
{
    [DataContract(Name = "ModbusImportExport", Namespace = "")]
    public class ModbusImportExport
    {
        [DataMember(Name = "SlaveDevices", Order = 1)]
        public ObservableCollection<ImportSlaveDevices> SlaveDevices { get; set; }

        [DataMember(Name = "ModbusQueries", Order = 2)]
        public ObservableCollection<ImportModbusQuery> ModbusQueries { get; set; }

        [DataMember(Name = "Settings", Order = 3)]
        public ObservableCollection<ImportModbusSetting> Settings { get; set; }
    }
}
