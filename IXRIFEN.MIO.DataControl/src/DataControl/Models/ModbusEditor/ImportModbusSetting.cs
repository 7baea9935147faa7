/*
 * Data-contract form of one named Modbus setting, holding its value, comment, edit method and
 * default name text, in a fixed element order for import and export.
 */
using IXRIFEN.MIO.Infrastructure;
using System.Runtime.Serialization;

namespace IXRIFEN.MIO.DataControl.Models.ModbusEditor
{
    [DataContract(Name = "ImportModbusSetting", Namespace = "")]
    public class ImportModbusSetting
    {
        [DataMember(Name = "ParameterName", Order = 1)]
        public string ParameterName { get; set; }

        [DataMember(Name = "ParameterValue", Order = 2)]
        public string ParameterValue { get; set; }

        [DataMember(Name = "Comment", Order = 3)]
        public string Comment { get; set; }

        /// <summary>
        /// Uses the same ImportEditMethod contract as the queries.
        /// </summary>
        [DataMember(Name = "EditMethod", Order = 4)]
        public ImportEditMethod EditMethod { get; set; }

        [DataMember(Name = "ParameterNameDefaultText", Order = 5)]
        public string ParameterNameDefaultText { get; set; }
    }
}
