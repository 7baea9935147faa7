using System.Runtime.Serialization;

namespace IXRIFEN.MIO.DataControl.Models.ModbusEditor
{
    /// <summary>
    /// One choice of a Modbus value; written into the import and export file through ImportEditMethod.
    /// </summary>
    [DataContract(Name = "OptionModbus", Namespace = "")]
    public class OptionModbus
    {
        [DataMember(Name = "Id", Order = 1)]
        public string Id { get; set; }

        [DataMember(Name = "Value", Order = 2)]
        public string Value { get; set; }

        [DataMember(Name = "DisplayValue", Order = 3)]
        public string DisplayValue { get; set; }

        /// <summary>
        /// Lowercase member names are written as they stand into the file.
        /// </summary>
        [DataMember(Name = "parentValue", Order = 4)]
        public string parentValue { get; set; }

        [DataMember(Name = "GroupNo", Order = 5)]
        public int GroupNo { get; set; }

        [DataMember(Name = "QueryNo", Order = 6)]
        public int QueryNo { get; set; }
    }
}
