using System;
using System.Threading;
using System.Threading.Tasks;

namespace IXRIFEN.CommComponent
{
    /// <summary>
    /// IXRIFEN Layer 7 Application layer which performs all the Layer 7 application specific services like
    /// Request Header info, Connect head, Any other Read service, etc
    /// </summary>
    public interface IApplicationLayer7 : IDisposable
    {
        #region Public Properties

        /// <summary>
        /// IsDisposed - Indicates whether the object is disposed
        /// </summary>
        bool Disposed { get; }

        /// <summary>
        /// Connected - Indicates whether the object is connected
        /// </summary>
        bool Connected { get; set; }

        #endregion Public Properties

        /// <summary>
        /// Initialize Communication Type and other important parameters.
        /// </summary>
        void InitializeCommunicationType(CommunicationType communicationType = CommunicationType.Serial);

        /// <summary>
        /// Closes and disposes the port.
        /// </summary>
        void CloseConnection();

        /// <summary>
        /// OPens a connection
        /// </summary>
        /// <returns></returns>
        bool OpenConnection();

        /// <summary>
        /// Gets all available COM Ports
        /// </summary>
        /// <returns></returns>
        string[] GetCOMPorts();

        /// <summary>
        /// Gets all available USB devices with USB device Address
        /// </summary>
        /// <returns></returns>
        Tuple<string, int>[] GetUSBDeviceList();

        /// <summary>
        /// Initialize Communication Type and other important parameters.
        /// </summary>
        void Initialize(CommunicationType communicationType, int portNumber, int baudRate, int timeout,
            string ipAddress = null, int? usbDeviceAddress = null);

        /// <summary>
        /// Sends Data Block to Layer4 for further investigation
        /// and requests Header information Service
        /// </summary>
        /// <returns>Byte Array containing response received from the header</returns>
        Task<byte[]> RequestHeaderInfoService();

        /// <summary>
        /// Sends Data Block to Layer4 for further investigation
        /// and requests Connect Service
        /// </summary>
        /// <returns>Response from the header</returns>
        Task<byte[]> ConnectService();

        /// <summary>
        /// Sends Data Block to Layer4 for further investigation
        /// and requests Disconnect Service
        /// </summary>
        /// <returns>Response from the header</returns>
        Task<byte[]> DisconnectService();

        /// <summary>
        /// Sends Data Block to Layer4 for further investigation
        /// and requests Reset Header Service
        /// </summary>
        /// <returns>Response from the header</returns>
        Task<byte[]> ResetHeaderService();

        /// <summary>
        /// Sends Data Block to Layer4 for further investigation
        /// and requests Scan IO Modules Service
        /// </summary>
        /// <returns>Response from the header</returns>
        Task<byte[]> ScanIOModulesService();

        /// <summary>
        /// Sends Data Block to Layer4 for further investigation
        /// and requests Start Configuration Data Download Service
        /// </summary>
        /// <returns>Response from the header</returns>
        Task<byte[]> StartConfigurationDataDownloadService();


        /// <summary>
        /// Sends Data Block to Layer4 for further investigation
        /// and requests Verify Configuration Data Service
        /// </summary>
        /// <returns>Response from the header</returns>
        Task<byte[]> VerifyConfigurationDataService();

        /// <summary>
        /// Sends Data Block to Layer4 for further investigation
        /// and requests Upload Configuration Data Service
        /// </summary>
        /// <returns>Response from the header</returns>
        Task<byte[]> UploadConfigurationDataService();

        /// <summary>
        /// Performs :
        ///     Sends Data Block to Layer4 for further investigation
        ///     and requests Read Memory Service.
        ///     Gets type of memory to read, Any of the following:
        ///         Header Diagnostic Information, 
        ///         Slot Diagnostic Information, 
        ///         Input Bit Data,
        ///         Output Bit Data,
        ///         Input Word Data,
        ///         Output Word Data
        ///     Also an offset from where the data should be read and
        ///     a length data about how many elements should be read.
        /// </summary>
        /// <returns>Response from the header</returns>
        Task<byte[]> ReadMemoryServiceAsync(MemoryType memoryType, int offset, short length);

        /// <summary>
        /// Sends Data Block to Layer4 for further investigation
        /// and requests Write Memory Service.
        /// Get type of memory to write, Any of the following:
        ///         Input Bit Data,
        ///         Output Bit Data,
        /// Gets type of memory to write and also gets number of parameters 
        /// to write, offset to start writing and the service data in byte[].
        /// </summary>
        /// <returns>Response from the header</returns>
        byte[] WriteMemoryService(MemoryType memoryType, int offset, short length, byte[] serviceData);

        /// <summary>
        /// Sends Data Block to Layer4 for further investigation and
        /// requests Write Parameters Service
        /// Gets number of parameters begin write and the byte[] containing parameters id list
        /// </summary>
        /// <returns>Response from the header</returns>
        Task<byte[]> WriteParametersService(int numberOfParams, byte[] serviceData);

        /// <summary>
        /// Sends Data Block to Layer4 for further investigation and
        /// requests Get Parameter Write Status Service
        /// Gets number of parameters begin read and the byte[] containing parameters id list
        /// </summary>
        /// <returns>Response from the header</returns>
        Task<byte[]> GetParameterWriteStatusService(int numberOfParams, byte[] serviceData);

        /// <summary>
        /// Sends Data Block to Layer4 for further investigation and
        /// requests Clear Online Write Parameter List Service
        /// Gets number of parameters begin clear and the byte[] containing parameters id list
        /// </summary>
        /// <returns>Response from the header</returns>
        Task<byte[]> ClearOnlineWriteParameterListService(int numberOfParams, byte[] serviceData);

        /// <summary>
        /// Sends Data Block to Layer4 for further investigation and
        /// requests Get Online Write Parameter List Service
        /// </summary>
        /// <returns>Response from the header</returns>
        Task<byte[]> GetOnlineWriteParameterListService();

        /// <summary>
        /// Sends Data Block to Layer4 for further investigation
        /// and requests Enable/Disable Output Test Service
        /// </summary>
        /// <returns>Response from the header</returns>
        Task<byte[]> EnableDisableOutputTestService(bool enable);

        /// <summary>
        /// Sends Data Block to Layer4 for further investigation and
        /// requests Write Forced Output List Service
        /// Gets number of parameters begin write and the byte[] containing parameters id list
        /// </summary>
        /// <returns>Response from the header</returns>
        Task<byte[]> WriteForcedOutputListService(int numberOfParams, byte[] serviceData);

        /// <summary>
        /// Sends Data Block to Layer4 for further investigation and
        /// requests Clear Forced Output List Service
        /// Gets number of parameters begin clear and the byte[] containing parameters id list
        /// </summary>
        /// <returns>Response from the header</returns>
        Task<byte[]> ClearForcedOutputListService(int numberOfParams, byte[] serviceData);

        /// <summary>
        /// Sends Data Block to Layer4 for further investigation and
        /// requests Get Forced Output List Service
        /// </summary>
        /// <returns>Response from the header</returns>
        Task<byte[]> GetForcedOutputListService();

        /// <summary>
        /// Sends Data Block to Layer4 for further investigation and
        /// requests Register SDO Request Service
        /// Gets number of SDO operation begin read/write the byte[] containing parameters id list
        /// </summary>
        /// <returns>Response from the header</returns>
        Task<byte[]> RegisterSDORequestService(SDOOperation operation, byte[] serviceData);

        /// <summary>
        /// Sends Data Block to Layer4 for further investigation and 
        /// requests Register SDO Request Service
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="serviceData"></param>
        /// <returns></returns>
        Task<byte[]> RegisterSDORequestService(SDOOperation operation, Int16 slotNumber, Int16 index, Int16 subIndex, Int16 length, byte[] serviceData);

        /// <summary>
        /// Sends Data Block to Layer4 for further investigation and
        /// Read SDO Request Result Service
        /// </summary>
        /// <returns>Response from the header</returns>
        Task<byte[]> ReadSDORequestResultService(byte[] serviceData, bool isDelayRequired = false);

        /// <summary>
        /// Sends custom service data to the header and returns the result
        /// </summary>
        /// <param name="serviceData"></param>
        /// <returns></returns>
        Task<byte[]> CustomService(byte serviceCode, byte[] serviceData);

        /// <summary>
        /// Sends configuration data to layer2.
        /// </summary>
        /// <param name="serviceData"></param>
        /// <returns></returns>
        Task<byte[]> DownloadConfigurationDataServiceAsync(byte[] serviceData);

        /// <summary>
        /// Makes Start Upload Request (non-blocking call)
        /// </summary>
        /// <returns></returns>
        Task<byte[]> StartUploadConfigurationDataServiceAsync();

        /// <summary>
        /// Performs Parallel Upload
        /// </summary>
        /// <param name="fileSize"></param>
        /// <param name="progressCallBack"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<byte[]> UploadConfigurationDataServiceAsync(int fileSize, Action<int, int> progressCallBack, CancellationToken cancellationToken);

        /// <summary>
        /// This method used for sending the configuration data to the header
        /// </summary>
        /// <param name="serviceData">Configuration data in the form of Packets</param>
        /// <returns>Header Response</returns>
        byte[] DownloadConfigurationDataService(byte[] serviceData, Action<int, int> byteSentCallback, CancellationToken cancellationToken);

        /// <summary>
        /// Same as the synchronous download, but returns a task and reports progress through the
        /// callback.
        /// </summary>
        Task<byte[]> DownloadConfigurationDataServiceAsync(byte[] serviceData, Action<int, int> byteSentCallback, CancellationToken cancellationToken);

        /// <summary>
        /// This method used for read the memory data to the header
        /// and the synchronous method 
        /// </summary>
        /// <returns> Header Response</returns>
        byte[] ReadMemoryService(MemoryType memoryType, int offset, int length);

        /// <summary>
        /// Request the header to give it slot positions  
        /// </summary>
        /// <returns>header resposne</returns>
        Task<byte[]> ReadHeaderSlotPosition();

        /// <summary>
        /// Switches the Header State (Online mode, Normal mode)
        /// </summary>
        /// <returns>Status of the switch operation</returns>
        Task<byte[]> SwitchHeaderStatus();

        /// <summary>
        /// Raised when the COM port is closed
        /// </summary>
        event EventHandler PortClosed;

        /// <summary>
        /// <para>Performs Switch to Calibration mode service to save the LoadCell Calibration constants</para>
        /// </summary>
        /// <param name="calibrationMode">Passes 1 to enter calibration mode and 0 to exit calibration mode</param>
        /// <param name="slotNumber">Slot number of the IO module(Default = 0)</param>
        /// <returns>Return byte array containing the following data,Calibration mode, Status, Message</returns>
        Task<byte[]> SwitchOrExitCalibrationModeServiceAsync(byte calibrationMode, byte slotNumber = 0);

        /// <summary>
        /// <para>Performs Set Loadcell Calibration service to save the LoadCell Calibration constants</para>
        /// </summary>
        /// <param name="slotNumber">Slot Number of IO module(Default = 0)</param>
        /// <param name="calibrationmethod">it can be two types 
        ///         "1"----------->for 3 point Calibration
        ///         "2"----------->for 2 point Calibration</param>
        /// <returns>Return byte array containing Status,slotNumber  and input Calibrationmethod method</returns>
        Task<byte[]> SetCalibrationMethodAsync(byte slotNumber = 0, byte calibrationmethod = 1);


        /// <summary>
        /// <para>Performs Record Calibration Point service to save the LoadCell Calibration constants</para>
        /// </summary>
        /// <param name="CalibrateWeight">known weight from calibration jig to pass in this request</param>
        /// <param name="slotNumber">Slot Number of IO module(Default = 0)</param>
        /// <param name="calibrationPoint">defines in which position known weight from Jig has been keept</param>
        /// <returns>Return byte array containing Status,Calibration point,Calibrationweight,RawVaue </returns>
        Task<byte[]> RecordCalibrationPointServiceAsync(UInt32 CalibrateWeight, byte slotNumber = 0, byte calibrationPoint = 1);

        /// <summary>
        /// <para>Performs Read Calibration Settings service to read the LoadCell Calibration settings</para>
        /// </summary>
        /// <param name="slotNumber">Slot Number of IO module(Default = 0)</param>
        /// <returns>Return byte array containing Status And Error if any</returns>
        Task<byte[]> ReadCalibrationSettingsServiceAsync(byte slotNumber = 0);


        /// <summary>
        /// <para>Performs Save Calibration service to save the LoadCell Calibration constants</para>
        /// </summary>
        /// <returns>Return byte array containing Status And Error if any</returns>
        Task<byte[]> SaveCalibrationServiceAsync (byte slotNumber,
            byte calibrationtype,
            UInt32 zeroPointWeight,
            int zeroPointRawCount,
            UInt32 span1PointWeight,
            int span1PointRawCount,
            UInt32 span2PointWeight,
            int span2PointRawCount);

        /// <summary>
        /// Performs Read Calibration Data service to read the LoadCell Calibration constants
        /// </summary>
        /// <param name="slotNumber">Slot number of the IO module</param>
        /// <param name="calibrationType">Type of Calibration (2 Points / 3 Points Calibration)</param>
        /// <returns>Returns Set of Calibration points</returns>
        Task<byte[]> ReadCalibrationDataServiceAsync(byte slotNumber, byte calibrationType);

        /// <summary>
        /// Performs Request Configuration Info service to retrieve the topology information of the configured network.
        /// </summary>
        /// <param name="fieldbusIdentifier">fieldbus identifier of the network controller.</param>
        /// <returns>Returns Set of topoloy information</returns>
        Task<byte[]> RequestConfigurationInfoServiceAsync(int fieldbusIdentifier);

        /// <summary>
        /// Uploads the configuration to MIO Tool to verify the downloaded configuration
        /// </summary>
        /// <param name="fileSize"></param>
        /// <returns></returns>
        Task<byte[]> UploadConfigurationForVerification(int fileSize);
    }
}
