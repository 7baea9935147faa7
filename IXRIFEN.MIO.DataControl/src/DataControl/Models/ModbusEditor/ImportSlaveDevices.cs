/*
 * Data-contract entry for one slave device, holding its station name, station ID, number and
 * display name, written in a fixed element order.
 */
using System.Runtime.Serialization;

namespace IXRIFEN.MIO.DataControl.Models.ModbusEditor
{
    [DataContract(Name = "ImportSlaveDevices", Namespace = "")]
    public class ImportSlaveDevices
    {
        [DataMember(Name = "StationName", Order = 1)]
        public string StationName { get; set; }

        [DataMember(Name = "StationID", Order = 2)]
        public int StationID { get; set; }

        [DataMember(Name = "Number", Order = 3)]
        public int Number { get; set; }

        [DataMember(Name = "DisplayStationName", Order = 4)]
        public string DisplayStationName { get; set; }
    }
}
