/*
 * Models for mapping field-bus memory onto master memory. ExtendedAddressMapping groups the
 * master's identification, the field-bus memory types, the master memory types and the
 * relationships between them. FieldBusMemoryType lists the master memory types it supports as
 * wrapped integer codes and also holds a list of full MasterMemoryType objects. Each class is a
 * plain property bag with no logic.
 */
namespace IXRIFEN.MIO.DataControl.Models
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using System.Xml.Serialization;
	using IXRIFEN.MIO.DataControlLogic.Models;
	
	/// <summary>
	/// An empty Namespace puts the data contract's XML elements in no namespace.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute(Name="ExtendedAddressMapping", Namespace="")]
	public class ExtendedAddressMapping
	{
		public MasterInfo MasterInfo { get; set; }
		
		public FieldBusMemoryType[] FieldBusMemoryTypes { get; set; }

        public MasterMemoryType[] MasterMappingMemoryTypes { get; set; }

        public MappingRelationship[] MappingRelationships { get; set; }
	}
	
	[System.Runtime.Serialization.DataContractAttribute(Name="MasterInfo", Namespace="")]
    public class MasterInfo
    {
        public string Make { get; set; }
        public string ModelName { get; set; } 
        public string ID { get; set; } 
    }

    [System.Runtime.Serialization.DataContractAttribute(Name = "FieldBusMemoryType", Namespace = "")]
    public class FieldBusMemoryType
    {
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Each entry wraps one integer code in a SupportedMasterMemoryType rather than holding a
        /// bare int.
        /// </summary>
        public SupportedMasterMemoryType[] SupportedMasterMemoryTypes { get; set; }
        public EditMethod EditMethod { get; set; }
        public int SettingUnit { get; set; }
        public List<MasterMemoryType> MasterMemoryTypes { get; set; }
    }

    [System.Runtime.Serialization.DataContractAttribute(Name = "SupportedMasterMemoryType", Namespace = "")]
    public class SupportedMasterMemoryType
    {
        /// <summary>
        /// XmlText makes XmlSerializer write the integer as the element's text content instead of
        /// as a child element.
        /// </summary>
        [System.Xml.Serialization.XmlText()]
        public int typeValue;
    }

    /// <summary>
    /// The contract name "MemoryType" differs from the class name, so the data-contract serializer
    /// uses MemoryType as the element name for this type.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name = "MemoryType", Namespace = "")]
    public class MasterMemoryType
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int SettingUnit { get; set; }
        public IXRIFEN.MIO.Infrastructure.DataType DataType { get; set; }
        public EditMethod EditMethod { get; set; }
        public string Notation { get; set; }
    }
}
