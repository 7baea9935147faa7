/*
 * Data-contract form of one Modbus query for import and export, holding its group and query
 * numbers, names, sizes, comment, edit method and selectable mapping addresses. Each DataMember
 * fixes the element name and position, so files written earlier are read back only while these
 * names and orders stay the same.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace IXRIFEN.MIO.DataControl.Models.ModbusEditor
{
    [DataContract(Name = "ImportModbusQuery", Namespace = "")]
    public class ImportModbusQuery
    {
        [DataMember(Name = "GroupNo", Order = 1)]
        public int GroupNo { get; set; }

        [DataMember(Name = "QueryNo", Order = 2)]
        public int QueryNo { get; set; }

        [DataMember(Name = "Name", Order = 3)]
        public string Name { get; set; }

        /// <summary>
        /// The lower-case element names queryIndex and mddNumber are the serialized names and have
        /// to stay as they are to match existing files.
        /// </summary>
        [DataMember(Name = "queryIndex", Order = 4)]
        public int queryIndex { get; set; }

        [DataMember(Name = "mddNumber", Order = 5)]
        public int mddNumber { get; set; }

        [DataMember(Name = "Group", Order = 6)]
        public string Group { get; set; }

        [DataMember(Name = "SubGroup", Order = 7)]
        public string SubGroup { get; set; }

        /// <summary>
        /// Nested contract; it serializes with its own member order.
        /// </summary>
        [DataMember(Name = "EditMethod", Order = 8)]
        public ImportEditMethod EditMethod { get; set; }

        [DataMember(Name = "C1SubGridVisibility", Order = 9)]
        public bool C1SubGridVisibility { get; set; }

        [DataMember(Name = "IsEnabled", Order = 10)]
        public bool IsEnabled { get; set; }

        /// <summary>
        /// One entry per mapping address, each with its own selection and enable flags.
        /// </summary>
        [DataMember(Name = "SelectingMappingAddress", Order = 11)]
        public ObservableCollection<ImportSelectingMapping> SelectingMappingAddress { get; set; }

        [DataMember(Name = "Id", Order = 12)]
        public string Id { get; set; }

        [DataMember(Name = "Value", Order = 13)]
        public string Value { get; set; }

        [DataMember(Name = "SizeOfIW", Order = 14)]
        public int SizeOfIW { get; set; }

        [DataMember(Name = "SizeOfQW", Order = 15)]
        public int SizeOfQW { get; set; }

        [DataMember(Name = "Comment", Order = 16)]
        public string Comment { get; set; }

        [DataMember(Name = "DisplayName", Order = 17)]
        public string DisplayName { get; set; }

        [DataMember(Name = "IDNumber", Order = 18)]
        public int IDNumber { get; set; }
    }
}
