using System.Runtime.Serialization;

namespace IXRIFEN.MIO.DataControl.Models.ModbusEditor
{
    /// <summary>
    /// Range limits of a Modbus value; written into the import and export file through ImportEditMethod.
    /// </summary>
    [DataContract(Name = "RuleModbus", Namespace = "")]
    public class RuleModbus
    {
        [DataMember(Name = "Min", Order = 1)]
        public long Min { get; set; }

        [DataMember(Name = "Max", Order = 2)]
        public long Max { get; set; }

        [DataMember(Name = "GroupNo", Order = 3)]
        public int GroupNo { get; set; }

        [DataMember(Name = "QueryNo", Order = 4)]
        public int QueryNo { get; set; }

        [DataMember(Name = "ParentName", Order = 5)]
        public string ParentName { get; set; }
    }
}
