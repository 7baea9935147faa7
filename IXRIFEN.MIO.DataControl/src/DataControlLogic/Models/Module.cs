/*
 * Defines the data-contract types that the DataContractSerializer reads and writes as XML for a
 * module configuration. The abstract GenericModule holds the shared fields, Header and IOModule
 * extend it, and BaseRack extends Header with its slot contents. The KnownType attributes on
 * GenericModule let a List<GenericModule>, such as BaseRack.AssemblyModules, hold any of the three
 * derived types and round-trip them through XML. Properties without DataMember live only in memory
 * and are lost when the object is written and read back. ModuleGeneral and ModuleInfo describe a
 * module template with its general flags.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace IXRIFEN.MIO.DataControlLogic.Models
{
    /// <summary>
    /// Header module class for storage and xml read/write
    /// </summary>
    [DataContract(Name = "Header", Namespace = "")]
    public class Header : GenericModule
    {
        /// <summary>
        /// The serializer does not run constructors when it reads XML, so on a deserialized object
        /// RequiresHeaderAssembly comes from the XML element, not from this default of false.
        /// </summary>
        public Header(bool requiresAssembly = false)
        {
            RequiresHeaderAssembly = requiresAssembly;
        }

        /// <summary>
        /// This property has no DataMember, so it stays zero after deserialization, as do the
        /// unmarked lists below, which stay null. Code must fill them after reading.
        /// </summary>
        public int FieldBusId { get; set; }

        /// <summary>
        /// Header members are written after all GenericModule members, so these Order numbers only
        /// sort elements within Header. The serializer expects that order when reading and skips
        /// elements that appear out of place.
        /// </summary>
        [DataMember(Name = "StationNumber", Order = 5)]
        public int? StationNumber { get; set; }

        [DataMember(Name = "CommunicationMode", Order = 6)]
        public int CommunicationMode { get; set; }

        [DataMember(Name = "IPAddress", Order = 7)]
        public string IPAddress { get; set; }
        [DataMember(Name = "COMPort", Order = 8)]
        public string COMPort { get; set; }

        [DataMember(Name = "MaxNumberOfIOModules", Order = 12)]
        public int MaxNumberOfIOModules { get; set; }
        [DataMember(Name = "IOModules", Order = 13)]
        public List<IOModule> IOModules { get; set; }
        public List<DiagnosticParameter> HeaderDiagnosticList { get; set; }
        public List<DiagnosticParameter> SlotDiagnosticList { get; set; }
        public List<ErrorCode> ErrorCodeList { get; set; }
        public int ModuleType { get; set; }
        public int DeviceDriverUsed { get; set; }
        public int ModuleDefinedWithStructure { get; set; }
        public List<DeviceMemoryType> DeviceMemoryInfo { get; set; }
        public List<Channel> ProcessDataChannels { get; set; }
        public string ByteOrder { get; set; }
        public List<Parameter> DownloadableParameters { get; set; }
    }

    /// <summary>
    /// IOModule class for storage and xml read/write
    /// </summary>
    [DataContract(Name = "IOModule", Namespace = "")]
    public class IOModule : GenericModule
    {
        /// <summary>
        /// This Variable will be true if attached assembly is Reserved 
        /// </summary>
        [DataMember(Name = "IsReserved")]
        public bool IsReserved { get; set; }
        /// <summary>
        /// Unlike ProcessDataChannels, this list is not serialized. IsReserved has no Order, so it
        /// is written before ProcessDataChannels.
        /// </summary>
        public List<DeviceMemoryType> DeviceMemoryInfo { get; set; }
        [DataMember(Name = "ProcessDataChannels", Order = 11)]
        public List<Channel> ProcessDataChannels { get; set; }
        public int ModuleType { get; set; }
        public int DeviceDriverUsed { get; set; }
        public int ModuleDefinedWithStructure { get; set; }
        public List<ErrorCode> ErrorCodeList { get; set; }
        public string ByteOrder { get; set; }
        public List<Parameter> DownloadableParameters { get; set; }
    }

    /// <summary>
    /// BaseRack class for storage and xml read/write
    /// </summary>
    [DataContract(Name = "BaseRack", Namespace = "")]
    public class BaseRack : Header
    {
        /// <summary>
        /// NumberOfSlots and AssemblyModules come after every GenericModule and Header element in
        /// the XML despite their low Order values, because base-class members are written first.
        /// </summary>
        [DataMember(Name = "NumberOfSlots", Order = 1)]
        public int NumberOfSlots { get; set; }

        [DataMember(Name = "AssemblyModules", Order = 2)]
        public List<GenericModule> AssemblyModules { get; set; }

        /// <summary>
        /// The call passes no argument, so a BaseRack built in code starts with
        /// RequiresHeaderAssembly false.
        /// </summary>
        public BaseRack() : base() { }
    }

    /// <summary>
    /// Generic module class for storage and xml read/write
    /// </summary>
    [DataContract(Name = "GenericModule", Namespace = "")]
    [KnownType(typeof(Header))]
    [KnownType(typeof(IOModule))]
    [KnownType(typeof(BaseRack))]
    public abstract class GenericModule
    {
        [DataMember(Name = "OrderingCode", Order = 1)]
        public string OrderingCode { get; set; }

        [DataMember(Name = "VersionInfo", Order = 2)]
        public string VersionInfo { get; set; }

        [DataMember(Name = "Position", Order = 3)]
        public int Position { get; set; }

        [DataMember(Name = "UserName", Order = 4)]
        public string UserName { get; set; }

        [DataMember(Name = "NumberOfParameters", Order = 5)]
        public int NumberOfParameters { get; set; }

        [DataMember(Name = "Parameters", Order = 6)]
        public List<Parameter> Parameters { get; set; }

        [DataMember(Name = "Name", Order = 7)]
        public string Name { get; set; }

        [DataMember(Name = "SlotNo", Order = 8)]
        public int? SlotNo { get; set; }

        [DataMember(Name = "SystemModuleSlotNo", Order = 9)]
        public string SystemModuleSlotNo { get; set; }

        /// <summary>
        /// Only the Header constructor sets this flag. Other types leave it false unless code or
        /// the XML sets it.
        /// </summary>
        [DataMember(Name = "RequiresHeaderAssembly", Order = 10)]
        public bool RequiresHeaderAssembly { get; set; }
    }

    /// <summary>
    /// Module general class for storage and xml read/write
    /// </summary>
    [DataContract(Name = "ModuleGeneral", Namespace = "")]
    public class ModuleGeneral : General
    {
        /// <summary>
        /// Group has no DataMember and is dropped when the object is written. The same holds for
        /// MaxNumberOfIOmoduleAllowed below.
        /// </summary>
        public IXRIFEN.MIO.DataControl.Models.Group Group { get; set; }

        [DataMember(Name = "ExdendsSystemPower", Order = 2)]
        public bool ExdendsSystemPower { get; set; }

        [DataMember(Name = "IsolatesFieldPower", Order = 3)]
        public bool IsolatesFieldPower { get; set; }

        [DataMember(Name = "TerminatesBackplaneBus", Order = 4)]
        public bool TerminatesBackplaneBus { get; set; }

        [DataMember(Name = "HasID", Order = 5)]
        public bool HasID { get; set; }

        [DataMember(Name = "SlotNo", Order = 6)]
        public int SlotNo { get; set; }
        public int MaxNumberOfIOmoduleAllowed { get; set; }
    }

    /// <summary>
    /// ModuleInfo class for storage and xml read/write
    /// </summary>
    [DataContract(Name = "ModuleInfo", Namespace = "")]
    public class ModuleInfo : ICloneable
    {
        [DataMember(Name = "TemplateInfo", Order = 1)]
        public TemplateInfo TemplateInfo { get; set; }

        [DataMember(Name = "General", Order = 2)]
        public ModuleGeneral General { get; set; }

        /// <summary>
        /// Specifications, memory info, channels, parameters and error codes have no DataMember, so
        /// only TemplateInfo and General reach the XML.
        /// </summary>
        public Specification[] Specifications { get; set; }

        public List<DeviceMemoryType> DeviceMemoryInfo { get; set; }

        public List<Channel> ProcessDataChannels { get; set; }
        public List<Parameter> Parameters { get; set; }

        public ErrorCode[] ErrorCodes { get; set; }

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the clone shares the same TemplateInfo,
        /// General, arrays and lists with the original. Changing an element or list contents
        /// through either object shows in both, and only reassigning a property is independent.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
