using System;
using System.Xml.Serialization;

namespace IXRIFEN.MIO.Infrastructure
{
    /// <summary>
    /// enum for performing force operation
    /// </summary>
    public enum ForceValueStatus
    {
        /// <summary>
        /// no value need to be wriiten
        /// </summary>
        None = 0,

        /// <summary>
        /// channel force value is to be written
        /// </summary>
        WritePending,

        /// <summary>
        /// force value written seccessfully
        /// </summary>
        WriteSuccess,

        /// <summary>
        /// writing channel force value failed
        /// </summary>
        WriteFail
    }

    /// <summary>
    /// Enumerated type contains Channel Data Types
    /// </summary>
    public enum ChannelAndParameterDataType : short
    {
        /// <summary>
        /// Indicates  - when the BOOL type is 8 bits, 1 byte is used. When the BOOL type is an array, 1 bit is used per element of the array.
        /// </summary>
        BOOL,
        /// <summary>
        /// This is a 1 B unsigned binary.
        /// </summary>
        BYTE = 2,
        /// <summary>
        /// This is a 2 B unsigned binary.
        /// </summary>
        WORD = 4,
        /// <summary>
        /// This is a 4 B unsigned binary.
        /// </summary>
        DWORD = 6,
        /// <summary>
        /// This is a 2 B signed binary.
        /// </summary>
        INT = 3,
        /// <summary>
        ///  This is a 4 B signed binary.
        /// </summary>
        DINT = 5,
        /// <summary>
        ///   This is a 4 B real number.
        /// </summary>
        REAL = 7,
        /// <summary>
        /// String
        /// </summary>
        STRING = 8,
        /// <summary>
        /// Indicates that an entry is an array of BYTE data. This is used for SB bytes.
        /// </summary>
        BYTEARRAY = 9,
        /// <summary>
        /// Indicates that an entry is an array of BYTE data.  
        /// </summary>
        ARRAY_OF_BYTE = 0x0102,
        /// <summary>
        /// Indicates that an entry is an array of WORD data. Typically used for HART data.
        /// </summary>
        ARRAY_OF_WORD = 0x0104,
        /// <summary>
        /// Indicates that an entry is an array of bits packed in a WORD.
        /// </summary>
        BITARRAY = 10,
        /// <summary>
        /// Indicates that an entry is an array of BOOL data.
        /// </summary>
        ARRAY_OF_BIT = 0x0101,
        /// <summary>
        /// Type names that catalogues and diagnostics use beside the ones above.
        /// </summary>
        UINT = 11,
        UDINT = 12,
        INT8 = 13,
        BIT16 = 14,
        USINT_8 = 15,
        INT_16 = 16,
        UINT_16 = 17,
        INT_32 = 18,
        UINT_32 = 19
    }

    /// <summary>
    /// Enum Channel type
    /// </summary>
    public enum ChannelType
    {
        /// <summary>
        /// Input Bit
        /// </summary>
        IX,

        /// <summary>
        /// Output Bit
        /// </summary>
        QX,

        /// <summary>
        /// Input Word
        /// </summary>
        IW,

        /// <summary>
        /// Output Word
        /// </summary>
        QW,

        /// <summary>
        /// Status bytes
        /// </summary>
        SB,

        /// <summary>
        /// Actual Output channel for W_16_QX_8
        /// </summary>
        QX1,

        /// <summary>
        /// Actual Output channel for Y_12_QW_1
        /// </summary>
        QW1,

        /// <summary>
        /// Input channel of a catalogue entry
        /// </summary>
        INPUT,

        /// <summary>
        /// Input and output channel
        /// </summary>
        INOUT,

        /// <summary>
        /// Special block channel
        /// </summary>
        SpecialBlock,

        /// <summary>
        /// Macro output channel
        /// </summary>
        MACRO_OUTPUT,

        /// <summary>
        /// Macro virtual channel
        /// </summary>
        MACRO_VIRTUAL,

        /// <summary>
        /// Bit channel of a base rack header
        /// </summary>
        Bit,

        /// <summary>
        /// Word channel of a base rack header
        /// </summary>
        Word,

        Input = INPUT,
    }

    /// <summary>
    /// Enum Clear Force output option
    /// </summary>
    public enum ClearForceOutputOption
    {
        /// <summary>
        /// Selected Output
        /// </summary>
        SelectedOutput,

        /// <summary>
        /// All Outputs Of Selected Module
        /// </summary>
        AllOutputsOfSelectedModule,

        /// <summary>
        /// All Outputs Of All Modules Of Selected Header
        /// </summary>
        AllOutputsOfAllModulesOfSelectedHeader,

        /// <summary>
        /// Forced outputs that no channel of the project uses any more
        /// </summary>
        UnusedForcedOutputs,

        /// <summary>
        /// All forced inputs
        /// </summary>
        AllForcedInputs,

        SelectedForcedOutput = SelectedOutput,
        SelectedModule = AllOutputsOfSelectedModule,
        AllForcedOutputs = AllOutputsOfAllModulesOfSelectedHeader
    }

    /// <summary>
    /// Enum Clear Parameter option
    /// </summary>
    public enum ClearParameterOption
    {
        /// <summary>
        /// Selected Parameter
        /// </summary>
        SelectedParameter,

        /// <summary>
        /// All Parameters Of Selected Module
        /// </summary>
        AllParametersOfSelectedModel,

        /// <summary>
        /// All Parameters Of All Modules Of Selected Header
        /// </summary>
        AllParametersOfAllModulesOfSelectedHeader,

        /// <summary>
        /// Parameters that are written on every start-up of the header
        /// </summary>
        OnEveryStartup,

        AllParametersInModule = AllParametersOfSelectedModel,
        AllParametersInDevice = AllParametersOfAllModulesOfSelectedHeader
    }

    /// <summary>
    /// Enum Data Type
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// Data Type BOOL
        /// </summary>
        BOOL,
        Boolean = BOOL,
        /// <summary>
        /// Data Type BYTE
        /// </summary>
        BYTE,
        /// <summary>
        /// Data Type WORD
        /// </summary>
        WORD,
        UINT16 = WORD,
        /// <summary>
        /// Data Type INT
        /// </summary>
        INT,
        INT16 = INT,
        /// <summary>
        /// Data Type DWORD
        /// </summary>
        DWORD,
        UINT32 = DWORD,
        /// <summary>
        /// Data Type DINT
        /// </summary>
        DINT,
        INT32 = DINT,
        /// <summary>
        /// Data Type REAL
        /// </summary>
        REAL,
        /// <summary>
        /// Byte Array
        /// </summary>
        BYTEARRAY,
        /// <summary>
        /// ARRAY_OF_WORD
        /// </summary>
        ARRAY_OF_WORD,
        /// <summary>
        /// Bit array
        /// </summary>
        BITARRAY,
        /// <summary>
        /// String
        /// </summary>
        STRING,
        Text = STRING,
        /// <summary>
        /// Data type name "word", as the Modbus module's analog channels spell it
        /// </summary>
        word
    }

    /// <summary>
    /// Header Module Status
    /// </summary>
    public enum HeaderStatus : short
    {
        /// <summary>
        /// Module should not be operated
        /// </summary>
        Invalid = 0,

        /// <summary>
        /// Non redundant module status
        /// </summary>
        Non_Redundant,

        /// <summary>
        /// Header module is currently controlling the sensing
        /// </summary>
        Control,

        /// <summary>
        /// Header module is in standby mode
        /// </summary>
        Stand_By,

        /// <summary>
        /// Error occurred while applying redundancy
        /// </summary>
        Error,

        /// <summary>
        /// Reserved
        /// </summary>
        Reserved,

        /// <summary>
        /// No status read from the header, which is not online
        /// </summary>
        Offline,

        Header = Control,
        Standby = Stand_By
    }
}
