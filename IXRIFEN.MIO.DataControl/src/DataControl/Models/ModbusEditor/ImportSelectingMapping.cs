/*
 * Data-contract entry for one mapping address, holding its selected, enabled and selectable flags,
 * written in a fixed element order.
 */
using System.Runtime.Serialization;

namespace IXRIFEN.MIO.DataControl.Models.ModbusEditor
{
    [DataContract(Name = "ImportSelectingMapping", Namespace = "")]
    public class ImportSelectingMapping
    {
        [DataMember(Name = "Address", Order = 1)]
        public int Address { get; set; }

        [DataMember(Name = "IsSelected", Order = 2)]
        public bool IsSelected { get; set; }

        [DataMember(Name = "IsEnabled", Order = 3)]
        public bool IsEnabled { get; set; }

        [DataMember(Name = "IsSelectable", Order = 4)]
        public bool IsSelectable { get; set; }
    }
}
