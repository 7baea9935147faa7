/*
 * Declares the program's shared enumerations, plus one class of string constants, for device
 * modes, memory areas, IO-Link services, write states, messages and sizes. Many enums give several
 * names to one value, so an alias compares equal to its base member and casts to the same number.
 * A member with no explicit value takes the preceding line's value plus one, aliases included. Two
 * enums carry Description attributes from System.ComponentModel, and seven are byte-backed so
 * their values cast straight to a single byte.
 */
using System.ComponentModel;

namespace IXRIFEN.MIO.Infrastructure
{
    /// <summary>
    /// Byte-backed with values 0 to 4, so (byte)OperatingMode.IO_Link_AutoStart is 4 and the
    /// default is Deactivate.
    /// </summary>
    public enum OperatingMode : byte
    {
        Deactivate = 0,
        DI = 1,
        DO = 2,
        IO_Link_Manual = 3,
        IO_Link_AutoStart = 4
    }

    public enum InspectionLevel : byte
    {
        No_Check = 0,
        Type_Compatible = 1
    }

    /// <summary>
    /// Numbering starts at 1, so default(MemoryType), which is 0, is no named member. Enum.Parse
    /// accepts any alias, so parsing "Output" gives 5, the same value as Output_Bit_Data_QX.
    /// </summary>
    public enum MemoryType : byte
    {
        Header_Diagnostic_Information = 1,
        READ_WRITE = Header_Diagnostic_Information,
        Slot_Diagnostic_Information = 2,
        SAVED_MODULE_CONFIG = Slot_Diagnostic_Information,
        Input_Bit_Data_IX = 3,
        InputBitData = Input_Bit_Data_IX,
        ProcessInMemory = Input_Bit_Data_IX,
        ProcessDataMemory = Input_Bit_Data_IX,
        ProcessDataOut = Input_Bit_Data_IX,
        Input_Word_Data_IW = 4,
        InputWordData = Input_Word_Data_IW,
        Input = Input_Word_Data_IW,
        Output_Bit_Data_QX = 5,
        OutputBitData = Output_Bit_Data_QX,
        Output = Output_Bit_Data_QX,
        Output_Word_Data_QW = 6,
        OutputWordData = Output_Word_Data_QW,
        Direct_Physical_Memory = 7,
        Status_Bytes = 8,
        StatusByte = Status_Bytes,
        Output_Bit_Data_QX_Actual_Value = 9,
        OutputActualBitData = Output_Bit_Data_QX_Actual_Value,
        Output_Word_Data_QW_Actual_Value = 10,
        OutputActualWordData = Output_Word_Data_QW_Actual_Value,
        Error_Codes = 11,
        SystemMemory = Error_Codes,
        Security_Information = 12,
        File = Security_Information,
        USER1 = Security_Information,
        ApplicationDefinedSpecification = Security_Information,
        EEPROM = Security_Information,
        Header_Diagnostic_Information_H2 = 13,
        READ_OR_WRITE = Header_Diagnostic_Information_H2,
        Slot_Error_Code = 14,
        UserMemory = Slot_Error_Code
    };

    /// <summary>
    /// Each channel member equals its port number, 1 to 4, so an int port casts straight to its
    /// channel; 0 names the master itself.
    /// </summary>
    public enum IOLinkSlaveChannel : byte
    {
        IOLinkMaster = 0,
        Channel_1 = 1,
        Channel_2 = 2,
        Channel_3 = 3,
        Channel_4 = 4
    };

    /// <summary>
    /// Write is 0 and Read is 1; the SD card names share those values, so nothing tells them apart
    /// after a cast.
    /// </summary>
    public enum Operation
    {
        Write,
        Read,
        WriteToPLCSDCard = Write,
        ReadFromPLCSDCard = Read,
    }

    /// <summary>
    /// Implicit numbering gives Address 0 through StartAddr 5; the upper-case names are aliases, so
    /// a switch can label only one name of each pair.
    /// </summary>
    public enum OperandType
    {
        Address,
        Parameter,
        Number,
        SizeInWord,
        SizeInByte,
        StartAddr,
        CONSTANT = Number,
        PARAMETER = Parameter,
        LOCALBASEADDR = Address,
        LOCALSTARTADDR = StartAddr,
        HEADERBYTESIZE = SizeInByte,
        HEADERWORDSIZE = SizeInWord
    }

    /// <summary>
    /// Add is 3 and, unlike the other three members, has no upper-case alias.
    /// </summary>
    public enum ModuleOperation 
    {
        Delete,
        MoveUp,
        MoveDown,
        Add,
        DELETE = Delete,
        MOVEUP = MoveUp,
        MOVEDOWN = MoveDown
    }

    /// <summary>
    /// Members are numbered 0 to 16 in declaration order, so inserting one shifts every later
    /// number. Some Description texts differ from the member name, for example MasterIdentification
    /// carries "MasterIdent" and PDIn carries "PDin", so reading the attribute and calling ToString
    /// give different strings.
    /// </summary>
    public enum IOLinkServices
    {
        [Description("MasterIdent")]
         MasterIdentification,
        [Description("PortConfig")]
         PortConfiguration,
        [Description("ReadBackPortConfig")]
         ReadbackPortConfiguration,
        [Description("PortStatus")]
         PortStatus,
        [Description("PortEvent")]
         PortEvent,
        [Description("DSToParServ")]
         DSToParServ,
        [Description("ParServToDS")]
         ParServToDS,
        [Description("DeviceWrite")]
         DeviceWrite,
        [Description("DeviceRead")]
         DeviceRead,
        [Description("ParamReadBatch")]
         ParamReadBatch,
        [Description("ParamWriteBatch")]
         ParamWriteBatch,
        [Description("PortPowerOFFOn")]
         PortPowerOFFOn,
        [Description("DeviceEvent")]
         DeviceEvent,
        [Description("PDin")]
         PDIn,
        [Description("PDOut")]
         PDOut,
         [Description("PQIBitStatus")]
         PQIBitStatus,
         [Description("OEBitStatus")]
         OEBitStatus
    }

    /// <summary>
    /// NoError (0) has no Description, so a lookup of the attribute finds none for it.
    /// </summary>
    public enum ServiceAcknowledgement
    {
        NoError,
        [Description("Failed to transfer data to header")]
        TransferError,
        [Description("Device is disconnected")]
        DeviceDisconnected,
        [Description("Error in scanning")]
        ScanError,
        [Description("Error in scanning. Module absent or not matching with configuration")]
        ModuleAbsent,
        [Description("Error in scanning. Module version not matching with configuration")]
        ModuleMismatch
    }

    /// <summary>
    /// Each other name stands right after the member it names, so that ToString gives the member's own name.
    /// </summary>
    public enum WriteValueState
    {
        None,
        NONE = None,
        NotSet = None,
        READ = None,
        Default = None,
        Normal = None,
        Nulll = None,
        /// <summary>
        /// Takes 1, because an implicit value is the previous line's value plus one and the
        /// previous line, Nulll, equals None (0); WriteSuccess and WriteFail follow the same way as
        /// 2 and 3.
        /// </summary>
        WritePending,
        WRITING = WritePending,
        Modified = WritePending,
        WRITE = WritePending,
        Pending = WritePending,
        Inprogress = WritePending,
        ClearRequest = WritePending,
        WriteSuccess,
        WRITTEN = WriteSuccess,
        SameAsDevice = WriteSuccess,
        Success = WriteSuccess,
        WriteFail,
        Error = WriteFail,
        WriteFailed = WriteFail
    }

    /// <summary>
    /// No member is 0, so default(ParameterAccess) is neither ReadOnly nor ReadAndWrite.
    /// </summary>
    public enum ParameterAccess
    {
        ReadOnly = 1,
        ReadAndWrite = 2
    };

    public enum ShowValueOptions
    {
        Decimal = 0,
        Hex = 1,
        Binary = 2,
        /// <summary>
        /// Continuously equals Decimal (0), so a stored 0 cannot tell the two choices apart.
        /// </summary>
        Continuously = Decimal
    }

    /// <summary>
    /// Numbering starts at 1, so an unset field (0) is none of Always, OnChange or Never.
    /// </summary>
    public enum ParameterDownloadEvent
    {
        Always = 1,
        OnChange = 2,
        Never = 3
    }

    public enum ProductViewOptions
    {
        UserNameView = 0,
        ModuleOrderingCodeView = 1,
        UserName = UserNameView,
        UserView = UserNameView,
        UserEditable = UserNameView,
        NormalView = UserNameView,
        OrderingCode = ModuleOrderingCodeView
    }

    public enum SubsetType
    {
        Text=0,
        Calculated=1,
        MasterMemType=2,
        /// <summary>
        /// Address and MDMName share the values of Calculated (1) and MasterMemType (2).
        /// </summary>
        Address = Calculated,
        MDMName = MasterMemType,
    }

    public enum MessageTypes
    {
        Info,
        Error,
        Warning,
        /// <summary>
        /// Info is 0, Error 1 and Warning 2; Success and System alias Info, so a success message
        /// carries the same value as an informational one.
        /// </summary>
        Information = Info,
        INFO = Info,
        info = Info,
        Normal = Info,
        Success = Info,
        System = Info,
        DESCRIPTIVEHINTMESSAGE = Info,
        ERROR = Error,
        error = Error,
        Failed = Error
    }

    public enum MIOMessageBoxButtons
    {
        Ok = 0,
        OkCancel,
        YesNo,
        YesCancel,
        YesNoCancel,
        /// <summary>
        /// RetryOK gets 5 by implicit numbering after YesNoCancel (4).
        /// </summary>
        RetryOK,
        OK = Ok,
        OKCancel = OkCancel
    }

    public enum SecurityUserType
    {
        StandardUser = 0,
        AdminUser = 1,
        Standard = StandardUser,
        Admin = AdminUser,
        /// <summary>
        /// Set explicitly to 2, the next number after AdminUser, and it has no alias.
        /// </summary>
        Ixrifen = 2
    }

    public enum LogLevel
    {
        /// <summary>
        /// Trace 0 rises to Fatal 5, so a test such as level &gt;= LogLevel.Warn selects Warn,
        /// Error and Fatal; the upper-case and Critical names add no new levels.
        /// </summary>
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal,
        ERR = Error,
        ERROR = Error,
        Critical = Fatal,
        CRITICAL = Fatal
    }

    /// <summary>
    /// Field sizes of the configuration image, in bytes.
    /// </summary>
    public enum BufferSize
    {
        /// <summary>
        /// Each value is its own byte count, so (int)BufferSize.TenBytes gives 10 directly.
        /// </summary>
        OneByte = 1,
        TwoBytes = 2,
        FourBytes = 4,
        TenBytes = 10,
        FifteenBytes = 15,
        SixteenBytes = 16,
        ThirtyTwoBytes = 32
    }

    /// <summary>
    /// Data type names of an edit method, as the catalogue writes them in upper case.
    /// </summary>
    public static class EditMethodName
    {
        /// <summary>
        /// These are const strings, so their text is compiled into each caller. The == operator
        /// compares strings ordinally and with case, so "bool" does not match BOOL.
        /// </summary>
        public const string BOOL = "BOOL";
        public const string BYTE = "BYTE";
        public const string WORD = "WORD";
        public const string DWORD = "DWORD";
        public const string INT = "INT";
        public const string DINT = "DINT";
        public const string REAL = "REAL";
        public const string STRING = "STRING";
        public const string BYTEARRAY = "BYTEARRAY";
        public const string ARRAY_OF_BYTE = "ARRAY_OF_BYTE";
    }

    /// <summary>
    /// Edit method types whose value is an IP address (see Constants.IpAddressEditMethodType and its neighbours).
    /// </summary>
    public enum EditMethodType
    {
        /// <summary>
        /// IpAddress is 0, SubnetMask 1 and GatewayAddress 2.
        /// </summary>
        IpAddress,
        SubnetMask,
        GatewayAddress
    }

    /// <summary>
    /// Kind of a forced-value record; the device reports bit records as 1 and word records as 2.
    /// </summary>
    public enum ForceType : byte
    {
        /// <summary>
        /// No member is 0, so default(ForceType) is unnamed.
        /// </summary>
        INPUT_FORCE = 1,
        OUTPUT_FORCE = 2
    }

    /// <summary>
    /// Channel kind of a forced-value record read back from a base rack header.
    /// </summary>
    public enum PLCDataType : byte
    {
        /// <summary>
        /// Byte-backed with Bit 1 and Word 2, the same numbers as ForceType's two members.
        /// </summary>
        Bit = 1,
        Word = 2
    }

    /// <summary>
    /// Process status update mode of a port.
    /// </summary>
    public enum PSUMode
    {
        /// <summary>
        /// The only member is 0, the default, so every new PSUMode field starts as PSUNotUsed.
        /// </summary>
        PSUNotUsed = 0
    }

    /// <summary>
    /// The device's status word (see the table in OnlineOperationsService).
    /// </summary>
    public enum ErrorType : byte
    {
        /// <summary>
        /// NoError is 0, so a default ErrorType reads as no error.
        /// </summary>
        NoError = 0,
        AlreadyConnectedOrDisconnected = 1
    }
}
