using System;

namespace IXRIFEN.MIO.Infrastructure
{
    using IXRIFEN.MIO.DataControlLogic.Model;
    using System.Linq;

    /// <summary>
    /// Holds fixed names, file extensions, limits and message texts, plus a few static fields that
    /// are changed at run time and shared by the whole application.
    /// </summary>
    public class Constants
    {
        //Folder names in which common/shared project file are saved at below specified location
        /// <summary>
        /// Application Folder Name
        /// This will store the configuration files created by user
        /// </summary>
        public const string ApplicationFolderName = "IOConfigurator";

        //Folder names in which software generated module definition and external image file are saved
        /// <summary>
        /// Headers Folder Name
        /// </summary>
        public const string HeadersFolderName = "Headers";
        //Folder names in which software generated module definition and external image file are saved
        /// <summary>
        /// IOModules Folder Name
        /// </summary>
        public const string IOModulesFolderName = "IOModules";

        /// <summary>
        /// User setting xml file name
        /// </summary>
        public const string SystemSettings = "SystemSettings.xml";
        /// <summary>
        /// Project file extension
        /// </summary>
        public const string ProjectFileExtension = ".mio";

        /// <summary>
        /// Export IOModule project file extension
        /// </summary>
        public const string ExportIOModulesFileExtension = ".expio";
        /// <summary>
        /// Excel file extension
        /// </summary>
        public const string ExcelFileExtension = ".xlsx";

        /// <summary>
        /// Application Title Prefix
        /// </summary>
        public const string ApplicationTitlePrefix = "Modular IO Configurator";

        /// <summary>
        /// Project is online
        /// </summary>
        public const string ProjectStatusOnline = "Online";
        /// <summary>
        /// Project is offline
        /// </summary>
        public const string ProjectStatusOffline = "Offline";

        /// <summary>
        /// user name display in tree view
        /// </summary>
        public const string UserNameView = "User Name View";
        /// <summary>
        /// ordering code display in tree view
        /// </summary>
        public const string OrderingCodeView = "Ordering Code View";

        /// <summary>
        /// Software generated replacement image file for "Header"
        /// </summary>
        public const string UnknownHeaderImage = "UnknownHeader_Image.png";
        /// <summary>
        /// Software generated replacement icon file for "Header"
        /// </summary>
        public const string UnknownHeaderIcon = "UnknownHeader_Icon.png";

        /// <summary>
        /// Software generated replacement image file for IOModules
        /// </summary>
        public const string UnknownIOModuleImage = "UnknownIOModule_Image.png";
        /// <summary>
        /// Software generated replacement icon file for IOModules
        /// </summary>
        public const string UnknownIOModuleIcon = "UnknownIOModule_Icon.png";

        /// <summary>
        /// Installer Registry path
        /// </summary>
        public const string RegistryPath = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// Installer GUID
        /// </summary>
        public const string Guid = "{9BA201FA-A9FD-4CA6-9044-E59D04D0CE3B}_is1";

        /// <summary>
        /// Replacement image file postfix
        /// </summary>
        public const string VersionMismatchedModuleImage = "_Image_Mismatch.png";
        /// <summary>
        /// Replacement icon file postfix
        /// </summary>
        public const string VersionMismatchedModuleIcon = "_Icon_Mismatch.png";

        /// <summary>
        /// Message box header INFO
        /// </summary>
        public const string InfoMessageHeader = "Info";
        /// <summary>
        /// Message box header WARNING
        /// </summary>
        public const string WarningMessageHeader = "Warning";
        /// <summary>
        /// Message box header ERROR
        /// </summary>
        public const string ErrorMessageHeader = "Error";

        /// <summary>
        /// Parameter index of all modules
        /// </summary>
        public const int SBDataReadingParameterIndex = 6151;
        /// <summary>
        /// Parameter subindex of all modules
        /// </summary>
        public const int SBDataReadingParameterSubIndex = 5;

        /// <summary>
        /// IXRIFEN
        /// </summary>
        public const string IXRIFEN = "IXRIFEN";

        ///<summary>
        /// Device Description File Extension
        /// </summary>
        public const string DeviceDescriptionFileExtension = ".mdd";


        /// <summary>
        /// Address mapping File Extension
        /// </summary>
        public const string AddressMappingFileExtension = ".amd";


        /// <summary>
        /// Configuration start tag
        /// </summary>
        public const string ConfigStartTag = "IXRIFENConfg";

        /// <summary>
        /// Project numbner
        /// </summary>
        public const int ProjectNumber = 0;

        /// <summary>
        /// Zero, for position and offset fields that are always 0
        /// </summary>
        public const int ZERO = 0;

        /// <summary>
        /// Configuration file version
        /// </summary>
        public const int ConfigFileVersion = 1;

        /// <summary>
        /// Project version
        /// </summary>
        public const string Version = "0001";
        
        ///<summary>
        /// Device Entry Tag
        /// </summary>
        public const string ModuleEntryTag = "M";

        /// <summary>
        /// Diagnostic id
        /// </summary>
        public const int DiagnosticId = 0xAAAA;

        ///<summary>
        /// Channel Entry Tag
        /// </summary>
        public const string ChannelEntryTag = "C";

        /// <summary>
        /// Signature
        /// </summary>
        public const int Signature = 42330;

        /// <summary>
        /// Header module number
        /// </summary>
        public const int HeaderNumber = 0;

        /// <summary>
        /// Required file header for Config bin file
        /// </summary>
        public const int TotalBytesRequiredForFileHeader = 26;

        /// <summary>
        /// Required header for Parameter
        /// </summary>
        public const int TotalBytesRequiredForParameterDataExceptValue = 13;

        /// <summary>
        /// Required header for Channel
        /// </summary>
        public const int TotalBytesRequiredForChannelData = 23;

        /// <summary>
        /// Required for File Signature
        /// </summary>
        public const int TotalBytesRequiredForFileSignature = 2;

        /// <summary>
        /// System module slot number
        /// </summary>
        public const int SystemModuleSlotNo = 255;

        /// <summary>
        /// Device status (Memory info)
        /// </summary>
        public const string DeviceMemoryInfoSB = "Status Bytes (SB)";

        /// <summary>
        /// Channel Parameter Count
        /// </summary>
        public const int ChannelParameterCount = 0;

        /// <summary>
        /// Unknown Module's name
        /// Module name whose details is not included in application
        /// </summary>
        public const string UnKnownModuleName = "Unknown Module";

        /// <summary>
        /// Unknown Header's name
        /// Header name whose details is not included in application
        /// </summary>
        public const string UnKnownHeaderModuleName = "Unknown Header";

        /// <summary>
        /// VersionMismatched Header name
        /// </summary>
        public const string VersionMismatchedHeaderModuleName = "Version Mismatched Header";

        /// <summary>
        /// Version Mismatched Module's name
        /// Version of the exsted module doesn't match the version generated by tool
        /// </summary>
        public const string VersionMismatchedModuleName = "Version Mismatched Module";

        /// <summary>
        /// ImageTab Item
        /// </summary>
        public const string ImageTabTag = "ImageTab";

        /// <summary>
        /// ProcessDataTab Item
        /// </summary>
        public const string ProcessDataTabTag = "ProcessDataTab";

        /// <summary>
        /// ParametersTab Item
        /// </summary>
        public const string ParametersTabTag = "ParametersTab";

        /// <summary>
        /// HelpTab Item
        /// </summary>
        public const string HelpTabTag = "HelpTab";

        /// <summary>
        /// Slot Diagnostic Information
        /// </summary>
        public const string SlotDiagnosticInformation = "Slot Diagnostic Information";

        /// <summary>
        /// Header Diagnostic Information
        /// </summary>
        public const string HeaderDiagnosticInformation = "Header Diagnostic Information";

        ///<summary>
        /// Input Bit data (IX)
        /// </summary>
        public const string InputBitData = "Input Bit data (IX)";

        ///<summary>
        /// Output Bit data (QX)
        /// </summary>
        public const string OutputBitData = "Output Bit data (QX)";

        /// <summary>
        /// Input word data (IW)
        /// </summary>
        public const string InputWordData = "Input word data (IW)";

        /// <summary>
        /// Output word data (QW)
        /// </summary>
        public const string OutputWordData = "Output word data (QW)";

        /// <summary>
        /// Status Bytes (SB)
        /// </summary>
        public const string StatusBytes = "Status Bytes (SB)";

        /// <summary>
        /// Output Bit data (QX) Actual
        /// </summary>
        public const string OutputBitDataActualValue = "Output Bit data (QX) Actual";

        /// <summary>
        /// Output word data (QW) Actual
        /// </summary>
        public const string OutputWordDataActualValue = "Output word data (QW) Actual";

        /// <summary>
        /// Process Data Polling Timer
        /// </summary>
        public const Int32 ProcessDataPollingTimer = 500;

        /// <summary>
        /// Keep Alive Timer
        /// </summary>
        public const Int32 KeepAliveTimer = 1000;

        /// <summary>
        /// Vendor String
        /// </summary>
        public const string Vendor = "Vendor";

        /// <summary>
        /// Configured Module String
        /// </summary>
        public const string Configured_Module = "Configured module";

        /// <summary>
        /// Present Module String
        /// </summary>
        public const string Present_Module = "Present Module";

        /// <summary>
        /// Ver. Configured Module
        /// </summary>
        public const string Version_Of_Configured_Module = "Ver. Configured Module";

        /// <summary>
        /// Ver. PresentModule
        /// </summary>
        public const string Version_Of_Present_Module = "Ver. Present Module";

        /// <summary>
        /// Hardware version
        /// </summary>
        public const string HW_Version = "HW Ver.";

        /// <summary>
        /// Firmware version
        /// </summary>
        public const string FW_Version = "FW Ver.";

        /// <summary>
        /// Backplane version
        /// </summary>
        public const string Backplane_Version = "Backplane Ver.";

        /// <summary>
        /// Error string
        /// </summary>
        public const string Error = "Error";

        /// <summary>
        /// Bytes required for ErrorCode
        /// </summary>
        public const int BytesRequiredForErrorCode = 2;

        /// <summary>
        /// Bytes required for NoOfModulesDetected
        /// </summary>
        public const int BytesRequiredForNoOfModulesDetected = 1;

        /// <summary>
        /// Bytes required for ModuleOrderingCode
        /// </summary>
        public const int BytesRequiredForModuleOrderingCode = 17;

        /// <summary>
        /// Ip Address
        /// </summary>
        public const string IPAddress = "IpAddress";

        /// <summary>
        /// Subnet Mask
        /// </summary>
        public const string SubnetMask = "SubnetMask";

        /// <summary>
        /// Default  Gateway
        /// </summary>
        public const string GatewayAddress = "GatewayAddress";

        /// <summary>
        /// digital input
        /// </summary>
        public const string DigitalInput = "digital input";

        /// <summary>
        /// digital output
        /// </summary>
        public const string DigitalOutput = "digital output";

        /// <summary>
        /// analog input
        /// </summary>
        public const string AnalogInput = "analog input";

        /// <summary>
        /// analog output
        /// </summary>
        public const string AnalogOutput = "analog output";

        /// <summary>
        /// Digital Module limit
        /// </summary>
        public const int DigitalModuleLimit = 16; //DI_144,DI_144H

        /// <summary>
        /// Analog Module limit
        /// </summary>
        public const int AnalogModuleLimit = 32;   //AO_120,AO_210,AO_210H

        /// <summary>
        /// ReservedChannelText
        /// </summary>
        public const string ReservedChannelText = "Reserved";

        /// <summary>
        /// CUSTOM1
        /// </summary>
        public const string Custom1 = "CUSTOM1";

        /// <summary>
        /// CUSTOM2
        /// </summary>
        public const string Custom2 = "CUSTOM2";

        /// <summary>
        /// CUSTOM3
        /// </summary>
        public const string Custom3 = "CUSTOM3";

        /// <summary>
        /// CUSTOM4
        /// </summary>
        public const string Custom4 = "CUSTOM4";

        /// <summary>
        /// CUSTOM5
        /// </summary>
        public const string Custom5 = "CUSTOM5";

        /// <summary>
        /// No Force
        /// </summary>
        public const string NoForce = "No Force";

        /// <summary>
        /// Force to TRUE
        /// </summary>
        public const string ForceToTrue = "Force to TRUE";

        /// <summary>
        /// Force to FALSE
        /// </summary>
        public const string ForceToFalse = "Force to FALSE";

        /// <summary>
        /// SystemModuleImage"
        /// </summary>
        public const string _SYS = "_SYS.png";

        /// <summary>
        /// Ip parameter name
        /// </summary>
        public const string IPAddressParameterName = "IP address";

        /// <summary>
        /// Subnetmask parameter name
        /// </summary>
        public const string SubnetMaskParameterName = "Subnet mask";

        /// <summary>
        /// Default gateway parameter name
        /// </summary>
        public const string DefaultGatewayParameterName = "Default Gateway";

        /// <summary>
        /// Class A Subnet mask
        /// </summary>
        public const string ClassASubnetMask = "255.0.0.0";

        /// <summary>
        /// Class B Subnet mask
        /// </summary>
        public const string ClassBSubnetMask = "255.255.0.0";

        /// <summary>
        /// Class C Subnet mask
        /// </summary>
        public const string ClassCSubnetMask = "255.255.255.0";

        /// <summary>
        /// Lower of limit Class A
        /// </summary>
        public const int LowerLimitOfClassA = 1;

        /// <summary>
        /// Upper of limit Class A
        /// </summary>
        public const int UpperLimitOfClassA = 127;

        /// <summary>
        /// Lower of limit Class B
        /// </summary>
        public const int LowerLimitOfClassB = 128;

        /// <summary>
        /// Upper of limit Class B
        /// </summary>
        public const int UpperLimitOfClassB = 192;

        /// <summary>
        /// LowerLimitOf ClassC
        /// </summary>
        public const int LowerLimitOfClassC = 192;

        /// <summary>
        /// Upper of limit ClassC
        /// </summary>
        public const int UpperLimitOfClassC = 224;

        /// <summary>
        /// IPAddress Octate 1 Minimum Value
        /// </summary>
        public const int IPAddressOctate1MinimumAllowedValue = 1;

        /// <summary>
        /// IPAddress Octate 1 Maximum Value
        /// </summary>
        public const int IPAddressOctate1MaximumAllowedValue = 223;

        /// <summary>
        /// IPAddress Octate 2 Minimum Value
        /// </summary>
        public const int IPAddressOctate2MinimumAllowedValue = 0;

        /// <summary>
        /// IPAddress Octate 2 Maximum Value
        /// </summary>
        public const int IPAddressOctate2MaximumAllowedValue = 255;

        /// <summary>
        /// IPAddress Octate 3 Minimum Value
        /// </summary>
        public const int IPAddressOctate3MinimumAllowedValue = 0;

        /// <summary>
        /// IPAddress Octate 3 Maximum Value
        /// </summary>
        public const int IPAddressOctate3MaximumAllowedValue = 255;

        /// <summary>
        /// IPAddress Octate 4 Minimum Value
        /// </summary>
        public const int IPAddressOctate4MinimumAllowedValue = 0;

        /// <summary>
        /// IPAddress Octate 4 Maximum Value
        /// </summary>
        public const int IPAddressOctate4MaximumAllowedValue = 255;

        /// <summary>
        /// SubnetMask All Octate MinimumValue
        /// </summary>
        public const int SubnetMaskAllOctateMinimumValue = 0;

        /// <summary>
        /// SubnetMask All Octate MaximumValue
        /// </summary>
        public const int SubnetMaskAllOctateMaximumValue = 255;

        /// <summary>
        /// Default Gateway Octate 1 Minimum Value
        /// </summary>
        public const int DefaultGatewayOctate1MinimumAllowedValue = 1;

        /// <summary>
        /// Default Gateway Octate 1 Maximum Value
        /// </summary>
        public const int DefaultGatewayOctate1MaximumAllowedValue = 223;

        /// <summary>
        /// Default Gateway Octate 2 Minimum Value
        /// </summary>
        public const int DefaultGatewayOctate2MinimumAllowedValue = 0;

        /// <summary>
        /// Default Gateway Octate 2 Maximum Value
        /// </summary>
        public const int DefaultGatewayOctate2MaximumAllowedValue = 255;

        /// <summary>
        /// Default Gateway Octate 3 Minimum Value
        /// </summary>
        public const int DefaultGatewayOctate3MinimumAllowedValue = 0;

        /// <summary>
        /// Default Gateway Octate 3 Maximum Value
        /// </summary>
        public const int DefaultGatewayOctate3MaximumAllowedValue = 255;

        /// <summary>
        /// Default Gateway Octate 4 Minimum Value
        /// </summary>
        public const int DefaultGatewayOctate4MinimumAllowedValue = 0;

        /// <summary>
        /// Default Gateway Octate 4 Maximum Value
        /// </summary>
        public const int DefaultGatewayOctate4MaximumAllowedValue = 255;

        /// <summary>
        /// IpAddress EditMethod Type
        /// </summary>
        public const string IpAddressEditMethodType = "IpAddress";

        /// <summary>
        /// SubnetMask EditMethodType
        /// </summary>
        public const string SubnetMaskEditMethodType = "SubnetMask";

        /// <summary>
        /// Default Gateway EditMethodType
        /// </summary>
        public const string DefaultGatewayEditMethodType = "GatewayAddress";

        /// <summary>
        /// Required file type for memory card operation
        /// </summary>
        public const string RequiredFileTypeForSDCardOperation = "FAT32";

        /// <summary>
        /// binaryFileName for SD Card
        /// </summary>
        public const string BinaryFileNameForSDCard = "MIOcnfg.bin";

        /// <summary>
        /// Removable drive type
        /// </summary>
        public const string RemovableDriveType = "Fixed";

        /// <summary>
        /// DVD CDR Drive type
        /// </summary>
        public const string CDFS = "CDRom";

        /// <summary>
        /// SD Card write Header
        /// </summary>
        public const string SDCardWrite = "SD Card Write";
        /// <summary>
        /// Destination memory card text
        /// </summary>
        public const string DestinationMemoryCard = "Destination Memory Card :";

        /// <summary>
        /// SD Card read Header
        /// </summary>
        public const string SDCardRead = "SD Card Read";

        /// <summary>
        /// Source memory card text
        /// </summary>
        public const string SourceMemoryCard = "Source Memory Card :";

        /// <summary>
        /// bytes in kilo bytes
        /// </summary>
        public const int BytesInKiloBytes = 1024;

        /// <summary>
        /// Max size of configFile allowed in KB
        /// </summary>
        public const int MaxSizeOfConfigFileAllowedInKB = 192;

        /// <summary>
        /// M-DA2 OrderingCode
        /// </summary>
        public const string OrderingCodeForMDA2Module = "M-DA2";

        /// <summary>
        /// M-DA2 note
        /// </summary>
        public const string Note = "M-DA2 module has on-board power supply circuit. It dissipates 2.2 W power which causes increase in temperature of the module above 60°C depending upon ambient temperature inside control panel. It is recommended to install M-DA2 module/s in the last slots of a modular IO station. For modules like analog input module, ambient temperature affects the overall accuracy of the module. So it is recommended to install analog input module away from M-DA2 modules as far as possible.";

        /// <summary>
        /// system module group
        /// </summary>
        public const string SystemModulesGroup = "system module";

        /// <summary>
        /// assembly module group
        /// </summary>
        public const string AssemblyModulesGroup = "assembly module";

        /// <summary>
        ///"SubnetMaskAllOctateZero"
        /// </summary>
        public const string SubnetMaskAllOctateZero = @"The combination of IP address and subnet mask is invalid. All of the bits in the network address portion of the IP address are set to 0. Please enter a valid combination of IP address and subnet mask.";

        /// <summary>
        /// Subnet mask Contiguous
        /// </summary>
        public const string SubnetMaskContiguous = @"You entered an invalid subnet mask. The subnet mask has to be contiguous. Please enter a valid mask.";

        /// <summary>
        /// network address same
        /// </summary>
        public const string NetworkAddressSame = @"The default gateway is not on the same network segment (subnet) that is defined by the IP address and subnet mask.";

        /// <summary>
        /// Mismatch version message1
        /// </summary>
        public const string MismatchVersionMessageString1 = "Module version of at least one module is not recognized by configuration tool.\nThis may be due to,\n\n    1) You are trying to open project created using newer tool version\n         OR\n      2) You are trying upload from modular IO station with newer version modules\n         OR\n      3) Modules in project are added by scanning from modular IO station with newer version modules  \n\nIt is recommended to update Modular IO configurator tool.\nVisit '";

        /// <summary>
        /// Mismatch version message2
        /// </summary>
        public const string MismatchVersionMessageString2 = "' to download.\n\nOR\n\nModule version can be changed to version available in configurator tool.\nPlease note, replacing module may lead to loss of parameter data in configuration.\n\nClick ‘OK’ to change device version.";

        /// <summary>
        /// Mapping parameter group
        /// </summary>
        public const string MappingParameterGroupName = "MAPPING PARAMETERS";

        /// <summary>
        /// IOLink port1 parameter index
        /// </summary>
        public const int IOL_Port1ParameterIndex = 8490;

        /// <summary>
        /// IOLink port2 parameter index
        /// </summary>
        public const int IOL_Port2ParameterIndex = 8491;

        /// <summary>
        /// IOLink port3 parameter index
        /// </summary>
        public const int IOL_Port3ParameterIndex = 8492;

        /// <summary>
        /// IOLink port4 parameter index
        /// </summary>
        public const int IOL_Port4ParameterIndex = 8493;

        /// <summary>
        /// SlaveIdentification Data Size
        /// </summary>
        public const int IOL_SlaveIdentificationDataSize = 39;

        /// <summary>
        /// Header_P1_SlotID
        /// </summary>
        public const int Header_P1_SlotID = 129;

        /// <summary>
        /// Header_P2_SlotID
        /// </summary>
        public const int Header_P2_SlotID = 130;

        /// <summary>
        /// Header_H1_SlotID
        /// </summary>
        public const int Header_H1_SlotID = 131;

        /// <summary>
        /// Header_H2_SlotID
        /// </summary>
        public const int Header_H2_SlotID = 132;

        /// <summary>
        /// Header_ADP_SlotID
        /// </summary>
        public const int Header_ADP_SlotID = 133;

        /// <summary>
        /// Assembly Modules
        /// </summary>
        public const string AssemblyModules = "Assembly Modules";

        /// <summary>
        /// IO Modules
        /// </summary>
        public const string IOModules = "IO Modules";

        /// <summary>
        /// Project Version
        /// </summary>
        public const string ProjVersion = "0.0.0.2";

        /// <summary>
        /// BaseRack_H1_SysMod_SlotNo
        /// </summary>
        public const string BaseRack_H1_SystemModule_SlotNo = "H1";

        /// <summary>
        /// BaseRack_H2_SysMod_SlotNo
        /// </summary>
        public const string BaseRack_H2_SystemModule_SlotNo = "H2";

        /// <summary>
        /// BaseRack_P1_SysMod_SlotNo
        /// </summary>
        public const string BaseRack_P1_SystemModule_SlotNo = "P1";

        /// <summary>
        /// BaseRack_P2_SysMod_SlotNo
        /// </summary>
        public const string BaseRack_P2_SystemModule_SlotNo = "P2";

        /// <summary>
        /// BaseRack_ADP_SysMod_SlotNo
        /// </summary>
        public const string BaseRack_ADP_SystemModule_SlotNo = "ADP";

        /// <summary>
        /// BaseRack_H_SysMod_SlotNo
        /// </summary>
        public const string BaseRack_H_SystemModule_SlotNo = "H";

        /// <summary>
        /// SkipCalibToDispaly
        /// </summary>
        public const string SkipCalibToDispaly = "Skipped";

        /// <summary>
        /// skipCalibValue
        /// </summary>
        public const int skipCalibValue = 2147483647;

        /// <summary>
        /// Header module type stored in XML
        /// </summary>
        public const int BaseRack_HeaderModuleType = 17;

        /// <summary>
        /// Power module type stored in XML
        /// </summary>
        public const int BaseRack_PowerModuleType = 18;

        /// <summary>
        /// Adapter module type stored in XML
        /// </summary>
        public const int BaseRack_AdapterModuleType = 19;

        /// <summary>
        /// DCPowerSupplyModuleG type stored in XML
        /// </summary>
        public const int Baserack_DCPowerSupplyModule = 20;

        /// <summary>
        /// FieldBus Id
        /// </summary>
        public static int FieldBusId = 0;

        /// <summary>
        /// Operationmode for serial com
        /// </summary>
        public const string OperationModeParameterForSerialCom = "Operation mode";

        /// <summary>
        /// HeaderModuleManual
        /// </summary>
        public const string HeaderModuleManual = "Modular IO User Manual.pdf";

        /// <summary>
        /// LoadCellModuleManual
        /// </summary>
        public const string LoadCellModuleManual = "UD02-A003EN-A Remote IO module, Load Cell Input, 1 CH User's Manual.pdf";

        /// <summary>
        /// Number of slots for base with two slots
        /// </summary>
        public const int NoOfRackSlotForBaseWithTwoSlot = 2;

        /// <summary>
        /// M-DPSU
        /// </summary>
        public const string DCPowerSupplyModule = "M-DPSU";

        /// <summary>
        ///"M-BC"
        /// </summary>
        public const string BlankCoverOrderingCode = "M-BC";
        
        /// <summary>
        /// Writing starts at param Index
        /// </summary>
        public const int SettingStartParameterIndex = 0xA000;

        /// <summary>
        /// RXRYSettingStartParameterNumber
        /// </summary>
        public const int RXRYSettingStartParameterNumber = 1000;

        /// <summary>
        /// RXRYSettingStartParameterSubIndex
        /// </summary>
        public const int RXRYSettingStartParameterSubIndex = 1;

        /// <summary>
        /// RWwRWrSettingStartParameterNumber
        /// </summary>
        public const int RWwRWrSettingStartParameterNumber = 1001;

        /// <summary>
        /// RWwRWrSettingStartParameterSubIndex
        /// </summary>
        public const int RWwRWrSettingStartParameterSubIndex = 2;

        /// <summary>
        /// English
        /// </summary>
        public const string English = "English";

        /// <summary>
        /// 5Slot base rack ordernig code
        /// </summary>
        public const string AssemblyWithFiveSlotOrderingCode = "M-B5";
        
        /// <summary>
        /// Header Header
        /// </summary>
        public const string Header_H = "Header";

        /// <summary>
        /// Redundant Header(Header1)
        /// </summary>
        public const string RedundantHeader_H1 = "H1";

        /// <summary>
        /// Redundant Header(Header2)
        /// </summary>
        public const string RedundantHeader_H2 = "H2";

        /// <summary>
        /// CheckForChangeInValueOnClose
        /// </summary>
        public const string CheckForChangeInValueOnClose = "CheckForChangeInValueOnClose";

        /// <summary>
        /// Default IP Address for Ethernet Communication
        /// </summary>
        public const string DefaultIPAddressForEthernetCommunication = "192.168.3.15";

        /// <summary>
        /// Automatic IP Assigned via DCPH Command
        /// </summary>
        public const string AutomaticIPAssignedViaDCPH = "169.254";

        /// <summary>
        /// Header
        /// </summary>
        public const string Header = "Header";

        /// <summary>
        /// OrderingCode
        /// </summary>
        public const string OrderingCode = "OrderingCode";

        /// <summary>
        /// UserName
        /// </summary>
        public const string UserName = "UserName";

        /// <summary>
        /// IOModule node
        /// </summary>
        public const string IOModuleNode = "IOModules";

        /// <summary>
        /// Number of SubModules to an IO-Module
        /// </summary>
        public static int NumberOfSubModulesToIOModules = 0;

        /// <summary>
        /// IP Address Class
        /// </summary>
        public static string IPAddressClass = "";
        /// <summary>
        /// Number of allowed Instances for an Ordering code
        /// </summary>
        public static int NumberOfAllowedInstances = 0;

        /// <summary>
        /// SpecificDataSize
        /// </summary>
        public static int SpecificDataSize = 0;

        /// <summary>
        /// Column 1 Heading
        /// </summary>
        public static string Column1Heading = "Slot No";

        /// <summary>
        /// Column 2 Heading
        /// </summary>
        public static string Column2Heading = "Module";

        /// <summary>
        /// Column 3 Heading
        /// </summary>
        public static string Column3Heading = "Module/Channel";

        /// <summary>
        /// Column 4 Heading
        /// </summary>
        public static string Column4Heading = "Memory Type";

        /// <summary>
        /// Column 5 Heading
        /// </summary>
        public static string Column5Heading = "Data Type";

        /// <summary>
        /// Column 6 Heading
        /// </summary>
        public static string Column6Heading = "Local Address";

        /// <summary>
        /// Column 7 Heading
        /// </summary>
        public static string Column7Heading = "Field Bus Address";

        /// <summary>
        /// Column 8 Heading
        /// </summary>
        public static string Column8Heading = "Master CPU Address";

        /// <summary>
        /// Address Mapping notes1
        /// </summary>
        public static string AddressMappingNote1 = "* SB memory is mapped to RWr only if parameter 'Share SB to RWr' is set to 'Enable'.";

        /// <summary>
        /// Address Mapping notes2
        /// </summary>
        public static string AddressMappingNote2 = "* Size of IX, IW, QX, QW and SB memory mapped to RX, RY, RWr, RWw memory depend on setting 'Number of occupied stations'.";
        /// <summary>
        /// CC-Link OrderingCode
        /// </summary>
        public static string CCLinkOrderingCode = "M-CCB-H";
       
        /// <summary>
        /// CC-Link Redundancy OrderingCode
        /// </summary>
        public static string CCLinkRedundancyOrderingCode = "M-CCIEF-H";

        /// <summary>
        /// Ethernet/IP OrderingCode
        /// </summary>
        public static string EthernetIPOrderingCode = "M-EIP-H";

        /// <summary>
        /// IO Link Orderingcode
        /// </summary>
        public static string IOLinkOrderingCode = "M-IOL4";

        /// <summary>
        /// Block IO Orderingcode
        /// </summary>
        public static string BlockIOOrderingCode = "B-CCB-LCI01";

        /// <summary>
        /// OneChSerialCOMOrderingCode
        /// </summary>
        public static string OneChSerialCOMOrderingCode = "M-1R4";

        /// <summary>
        /// 2-Channel LoadCell Input Module
        /// </summary>
        public static string TwoChannelLoadcellOrderingCode = "M-LCI2";
        
        /// <summary>
        /// DynamicTab
        /// </summary>
        public static string DynamicTab = "DynamicTab ";

        /// <summary>
        /// Update project online status
        /// </summary>
        public static bool bIsProjectOnline = false;

        /// <summary>
        /// Update project locked status
        /// </summary>
        public static bool bIsProjectLocked = false;

        /// <summary>
        /// Check if the control is within the memory range
        /// </summary>
        public static bool bisWithinMemoryRange = true;

        /// <summary>
        /// update tab visibility status
        /// </summary>
        public static bool bIsTabVisible = false;

        /// <summary>
        /// Update value updated status
        /// </summary>
        public static bool bIsValueUpdated = false;

        /// <summary>
        /// Check if the project is uploaded from the gx works
        /// </summary>
        public static bool IsGxWorksProjectUploaded = false;

        /// <summary>
        /// Check If Add Module Dialogue is Open
        /// </summary>
        public static bool IsAddModuleDialogueOpen = false;
    }
}
