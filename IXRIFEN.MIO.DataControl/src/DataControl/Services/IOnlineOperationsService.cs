/*
 * Defines the operations a caller can run against a connected header over a communication link.
 * These include connecting, reading and writing memory and parameters, forced-output lists,
 * configuration upload and download, SDO requests and calibration steps. Most members return
 * Tasks, but memory access and configuration download also have blocking forms. The PortClosed
 * event lets subscribers react to the link closing.
 */
using System;
using System.Threading.Tasks;
using IXRIFEN.CommComponent;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.Infrastructure;

namespace IXRIFEN.MIO.DataControl.Services
{
    public interface IOnlineOperationsService
    {
        Task<HeaderVersionInfo> RequestHeaderInfoService();

        /// <summary>
        /// The five flags and the byte array come back unnamed, so callers must read Item1 to Item6
        /// by position as the implementation fills them.
        /// </summary>
        Task<Tuple<bool, bool, bool, bool, bool, byte[]>> ConnectService(string orderingCode, string version);

        Task<bool> DisconnectService();

        Task<bool> ResetHeaderService();

        Task<bool> EnableDisableOutputTestService(bool enable);

        Task<bool> ClearForcedOutputListService(int numberOfParametersToBeCleared, byte[] serviceData);

        Task<bool> ClearOnlineWriteParameterListService(int numberOfParametersToBeCleared, byte[] serviceData);

        Task<bool> StartConfigurationDataDownloadService();

        Task<int> StartUploadConfigurationDataServiceAsync();

        /// <summary>
        /// The callback receives two integers during the transfer, and the token lets the caller
        /// stop a long upload.
        /// </summary>
        Task<byte[]> UploadConfigurationDataServiceAsync(int fileSize, Action<int, int> progressCallBack, System.Threading.CancellationToken cancellationToken);

        Task<byte[]> UploadConfigurationForVerification(int fileSize);

        /// <summary>
        /// This blocking form returns an integer and hands the list back through the out parameter,
        /// unlike the async form, which returns only the bytes.
        /// </summary>
        int GetForcedOutputListService(out byte[] forcedOutputList);

        byte[] DownloadConfigurationDataService(byte[] configData, Action<int, int> progressCallBack, System.Threading.CancellationToken cancellationToken);

        Task<bool> VerifyConfigurationDataServiceAsync();

        Task<byte[]> DownloadConfigurationDataServiceAsync(byte[] serviceData, Action<int, int> byteSentCallback, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Here length is a short, capping a single read at 32767 bytes, while the blocking
        /// ReadMemoryService accepts an int.
        /// </summary>
        Task<byte[]> ReadMemoryServiceAsync(IXRIFEN.MIO.Infrastructure.MemoryType memoryType, int offset, short length);

        Task<byte[]> GetForcedOutputListServiceAsync();

        Task<byte[]> GetOnlineWriteParameterListServiceAsync();

        int ByteArrayToInt(byte[] ba);

        Task<bool> WriteParametersServiceAsync(int numberOfParams, byte[] serviceData);

        Task<byte[]> GetParameterWriteStatusService(int numberOfParams, byte[] serviceData);

        Task<byte[]> ScanIOModulesService();

        Task<bool> WriteForcedOutputListService(int numberOfParams, byte[] serviceData);

        Task<byte[]> ReadHeaderSlotPosition();

        Task<byte[]> SwitchHeaderStatus();

        byte[] ReadMemoryService(IXRIFEN.MIO.Infrastructure.MemoryType memoryType, int offset, int length);

        byte[] WriteMemoryService(IXRIFEN.MIO.Infrastructure.MemoryType memoryType, int offset, short length, byte[] data);

        event EventHandler PortClosed;

        Task<Byte[]> ExecuteRegisterSDORequestServiceAsync(SDOOperation sdoOperation, byte[] serviceData);

        Task<Tuple<String, byte[]>> ExecuteReadSDORequestResultServiceAsync(byte[] serviceData, bool isDelayRequired = false);

        /// <summary>
        /// Calls that omit slotNumber use slot 0x00 here and in the other calibration members.
        /// </summary>
        Task<byte[]> ExecuteReadCalibrationSettingsServiceAsync(byte slotNumber = 0x00);

        Task<byte[]> ExecuteSwitchOrExitCalibrationModeServiceAsync(byte calibrationMode, byte slotNumber = 0x00);

        Task<byte[]> ExecuteSetCalibrationMethodServiceAsync(byte slotNumber = 0x00, byte calibrationmethod = 0x01);

        Task<byte[]> ExecuteRecordCalibrationPointServiceAsync(uint calibrateWeight, byte slotNumber = 0x00, byte calibrationPoint = 0x01);

        Task<byte[]> ExecuteSaveCalibrationServiceAsync(byte slotNumber, byte calibrationtype, uint zeroPointWeight, int zeroPointRawCount, uint span1PointWeight, int span1PointRawCount, uint span2PointWeight, int span2PointRawCount);

        Task<byte[]> ExecuteReadCalibrationDataServiceAsync(byte slotNo, byte calibrationType);

        Task<byte[]> RequestConfigurationInfoServiceAsync(int fieldbusIdentifier);

        /// <summary>
        /// If the port is omitted, 52034 is used, and the IP and USB addresses stay null unless
        /// supplied.
        /// </summary>
        void UpdateCommunicationModeOfHeader(CommunicationType communicationType, int portNumber = 52034, string ipAddress = null, int? usbDeviceAddress = null);
    }
}
