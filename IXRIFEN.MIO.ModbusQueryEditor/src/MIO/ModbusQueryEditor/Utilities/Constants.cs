/*
 * Holds the shared strings of the Modbus query editor. These are display labels, name formats,
 * parameter names, Modbus function code captions and the tokens and notification texts passed
 * through the messenger. It also holds mutable static fields that act as process-wide state
 * between view models. SettingViewModel, for example, clears bisWithinMemoryRange, sends a
 * ValidateMemoryRange message and then reads the flag back. So any handler must set these flags
 * during the send for the reading code to see them.
 */
using System;
using System.Linq;

namespace IXRIFEN.MIO.ModbusQueryEditor.Utilities
{
    public class Constants
    {
        /// <summary>
        /// Name format strings take one number argument, e.g. StationNameFormat with 3 gives
        /// "Station 3", which SlaveDeviceOperationService later parses back into the number 3.
        /// </summary>
        public const string StationNameFormat = "Station {0}";
        public const string QueryNameFormat = "Query {0}";
        public const string GroupNameFormat = "Group {0}";
        public const string DeleteSlaveDeviceFormat = "Delete {0} ?";

        #region  ---------------ModbusTab--------------
        /// <summary>
        /// Group names under which slave device and query parameters are listed.
        /// </summary>
        public const string parameterGroupForSlaveDevice = "SlaveDevice";
        public const string parameterGroupForModbusQueries = "Modbus Query";


        /// <summary>
        /// Display names of the per-query parameters.
        /// </summary>
        public const string QueryParameterCyclicScan = "Add to cyclic scan";
        public const string QueryParameterSlaveDevice = "Slave device";
        public const string QueryParameterFunCode = "Function code";
        public const string QueryParameterStartingAddress = "Starting address";

        public const string QueryParameterQuantity = "Quantity";
        public const string QueryParameterByteSwapping = "Byte swapping";
        public const string QueryParameterMapping = "Selective mapping";
        public const string Yes = "Yes";
        public const string No = "No";
        public const string Enable = "Enable";
        public const string Disable = "Disable";
        /// <summary>
        /// Names of the two ways a parameter value can be edited, a list of choices or a numeric
        /// range; the same texts are repeated in the Event Messenger region.
        /// </summary>
        public const string EditMethodMultiChoice = "MultiChoice";
        public const string EditMethodRange = "Range";
        /// <summary>
        /// Captions of the standard Modbus function codes for reading and writing coils, discrete
        /// inputs, holding registers and input registers.
        /// </summary>
        public const string FC01 = "Read Coils (FC01)";
        public const string FC02 = "Read Discrete Inputs (FC02)";
        public const string FC03 = "Read Holding Registers (FC03)";
        public const string FC04 = "Read Input Registers (FC04)";
        public const string FC05 = "Write Single Coil (FC05)";
        public const string FC06 = "Write Single Register (FC06)";
        public const string FC15 = "Write Multiple Coils (FC15)";
        public const string FC16 = "Write Multiple Registers (FC16)";

        /// <summary>
        /// Static rather than const, so unlike the strings around it, this value can be reassigned
        /// at run time.
        /// </summary>
        public static int QueryParameterLength = 19;
        #endregion

        #region "Setting Constants"
        public const string SettingTabGroup = "Operation mode parameters";
        /// <summary>
        /// Messenger tokens and notification texts; SettingViewModel registers for
        /// LoadSettingParameter and ReloadSettingParameter, and sends ValidateMemoryRange and
        /// ValidateIOConsumption.
        /// </summary>
        public const string LoadSettingParameter = "LoadSettingParameter";
        public const string ReloadSettingParameter = "ReloadSettingParameter";
        public const string ApplySettingChanges = "ApplySettingChanges";
        public const string ApplySettingChangesToMdd = "ApplySettingChangesToMdd";
        public const string ValidateIOConsumption = "ValidateIOConsumption";
        public const string AllowToDeleteSlaveDevice = "AllowToDeleteSlaveDevice";
        public const string ValidateDeleteSlaveDevice = "ValidateDeleteSlaveDevice";
        public const string ApplyMemoryChangesToIOmodule = "ApplyMemoryChangesToIOmodule";
        public const string ValidateMemoryRange = "ValidateMemoryRange";
        public const string IOMap = "IO Map";
        /// <summary>
        /// Matched against ModbusSetting.ParameterName in SettingViewModel to find the read and
        /// write size parameters.
        /// </summary>
        public const string SizeofReadData = "Size of read data";
        public const string SizeofWriteData = "Size of write data";
        public const string QueryExecutionMethod = "Query execution method";
        #endregion

        /// <summary>
        /// The flags below are static and shared by all code in the process; none of them is
        /// synchronized.
        /// </summary>
        public static bool bIsLoading = false;

        /// <summary>
        /// SettingViewModel clears this before sending ValidateMemoryRange and reads it afterwards
        /// to decide whether to go on to IO consumption checks.
        /// </summary>
        public static bool bisWithinMemoryRange = false;

        public static bool bisCheckBoxCheckedForSelectiveMapping = false;

        public static int selectedTabIndex = 0;

        public static bool bIsModbusTabModified = false;

        public static bool bCollapsedAllModbusQuery = false;

        public static bool bIsSelectionchanged = false;

        /// <summary>
        /// Read and then reset to false by SettingViewModel when it rolls back rejected settings;
        /// while set, the matching size parameter is reverted rather than accepted.
        /// </summary>
        public static bool bIsSizeOfReadMomoryOutOfRange = false;

        public static bool bIsSizeOfWriteMomoryOutOfRange = false;

        #region "Commands"
        /// <summary>
        /// Command names; some contain spaces and are used as plain strings, not identifiers.
        /// </summary>
        public const string LoadModbusQueries = "Load Modbus Queries";
        public const string RowDataChanged = "RowDataChanged";
        public const string NumericTextValueChanged = "NumericTextValueChanged";
        public const string LoadSlaveDevices = "LoadSlaveDevices";
        public const string UpdateSlaveDevicesForModbusQueries = "Update SlaveDevices for Modbus Queries";
        public const string UpdateGroupNo = "UpdateGroupNo";
        public const string ApplyModbusChanges = "Apply Modbus Changes";
        public const string InsertOrUpdateSlaveDeviceValues = "InsertOrUpdateSlaveDeviceValues";
        public const string DeleteSlaveDevice = "DeleteSlaveDevice";

        public const string ModbusQueryEditorTabHidden = "Make Modbus Query Editor Tab Hidden";
        public const string ModbusQueryEditorTabVisible = "Make Modbus Query Editor Tab Visible";

        public const string ApplySlaveDeviceChanges = "Apply Slave Devices Changes";
        public const string ApplyModbusQueriesChanges = "Apply Modbus Queries Changes";

        public const string BtnDeleteSlaveDevice = "Delete Slave Device";
        public const string QueryAdd = "Query Add";
        public const string QueryDelete = "Query Delete";
        public const string GroupAdd = "Group Add";
        public const string GroupEdit = "Group Edit";
        public const string GroupDelete = "Group Delete";
        public const string QueryUp = "Query Up";
        public const string QueryDown = "Query Down";
        public const string BtnAddSlaveDevice = "Add Slave Device";
        public const string Import = "Read exported data";
        public const string Export = "Save current data to file";
        public const string IWQW = "IW and QW Mapping";
        /// <summary>
        /// Separator string with a space on each side.
        /// </summary>
        public const string Desh = " - ";
        public const string GroupWise = "Group Wise";
        public const string Sequential = "Sequential";
        public const string IOModuleData = "IOModuleData";
        public const string ExpandAndCollapse = "Expand And Collapse";
        public const string UpdateTotalQueriesDisplay = "UpdateTotalQueriesDisplay";

        /// <summary>
        /// Confirmation texts with two placeholders, group number then query number; the group form
        /// takes only the group number.
        /// </summary>
        public const string CopyQueryContent = "Copy Group {0} - Query {1} info ?";
        public const string CopyGroupContent = "Copy Group {0} all queries info ?";
        #endregion

        public const string LoadModbusEditorTabData = "LoadModbusEditorTabData";

        //Group Display Content
        public const string Comma = ",";
        /// <summary>
        /// Label fragments joined with Comma to build a group's summary line of station ID,
        /// function code, address and quantity.
        /// </summary>
        public const string StnID = "Stn ID:";
        public const string FunCode = "FC:";
        public const string Addr = "Addr:";
        public const string Qty = "Qty:";
        public const string Words = " Words";
        public const string IW = "IW";
        public const string QW = "QW";


        public const string LoadIOStatusNControlData = "LoadIOStatusNControlData";
        public const string LoadSelectedProjectDetail = "LoadSelectedProjectDetail";

        public const string UpdateModbusSettingData = "UpdateModbusSettingData";
        public const string UpdateModbusQueryData = "UpdateModbusQueryData";

        public const string UpdateModbusSettingAllData = "UpdateModbusSettingAllData";

        /// <summary>
        /// Captions for the totals of read data and write data.
        /// </summary>
        public const string totalQueryIW = "Read data";
        public const string totalQueryQW = "Write data";

        public const string CopyGroupQuery = "CopyGroupQuery";
        public const string PasteGroupQuery = "PasteGroupQuery";

        /// <summary>
        /// Help texts for the query parameters; the two leading spaces are part of each string.
        /// </summary>
        public const string QueryCommentAddToCyclic = "  Enable/disable inclusion of query in cyclic scan";
        public const string QueryCommentSlaveDevice = "  Select slave device from list";
        public const string QueryCommentFunCode = "  Select Modbus function code from list";
        public const string QueryCommentStartingAdd = "  Specify Modbus start address to read / write";
        public const string QueryCommentQuantity = "  Specify number of elements to read /write";
        public const string QueryCommentMapping = "  Yes: Selective mapping enabled. No: Selective mapping disabled";
        public const string QueryCommentByteSwapping = "  Enable: Byte swapping enabled. Disable: Byte swapping disabled";

        #region "Event Messenger"
        /// <summary>
        /// Tokens and texts used to route messenger traffic.
        /// </summary>
        public const string LoadModbusQueryTabData = "LoadModbusQueryTabData";
        public const string GetParameterCollection = "Get ParameterCollection";
        public const string Range = "Range";
        public const string MultiChoice = "MultiChoice";
        #endregion

        #region "EventHandler"
        /// <summary>
        /// Names used by event handlers and for group captions; GroupModbusQueryEditor is a display
        /// text, not an identifier.
        /// </summary>
        public const string QueryHeaderSelected = "QueryHeaderSelected";
        public const string SelectiveMappingAreaChanged = "SelectiveMappingAreaChanged";
        public const string GroupModbusQueryEditor = "Modbus Query Editor";
        public const string NameAsNoOfQueryConfigured = "No. of Query Configured";
        public const string ChangeModbusSelection = "Change Modbus Selection";
        public const string Broadcast = "Broadcast";
        

        #endregion 
    }
}
