/*
 * Turns the byte replies of an application-layer communication object into typed results for the
 * rest of the program: booleans, payload arrays, header version data and connection flags. Most
 * replies share one layout, two status bytes followed by payload. Most methods compare both status
 * bytes with ErrorType.NoError, strip them, and pass failing codes to ProcessAndLogError, which
 * maps them through errorCodeLookUp into the log message repository. The constructor builds a
 * serial-port application layer, but InitializeService or UpdateCommunicationModeOfHeader has to
 * run before any command so the layer is set up for the chosen transport. ConnectService chains
 * RequestHeaderInfoService, the ordering-code and version check, and the connect or disconnect
 * commands, while the layer's PortClosed event is passed on to subscribers of this service.
 */
using IXRIFEN.CommComponent;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControl.Properties;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.Infrastructure;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace IXRIFEN.MIO.DataControl.Services
{
    /// <summary>
    /// Online operations service, provides services to perform online operations on the targeted header.
    /// </summary>
    public class OnlineOperationsService : IOnlineOperationsService
    {

        #region Private Fields

        /// <summary>
        /// Error code returned by the module when a disconnect is issued on an already disconnected header.
        /// </summary>
        private const byte AlreadyDisconnectedErrorCode = 0x02;

        /// <summary>
        /// Application layer7 instance.
        /// </summary>
        private readonly IApplicationLayer7 applicationLayer7;

        /// <summary>
        /// Communication timeout.
        /// </summary>
        private int communicationTimeout;

        /// <summary>
        /// Baud-rate.
        /// </summary>
        private int baudRate;

        private SemaphoreSlim semaphore = new SemaphoreSlim(1);

        /// <summary>
        /// Status of online operation service initialization.
        /// </summary>
        private bool isInitialized;

        /// <summary>
        /// Service level error code lookup.
        /// </summary>
        private Dictionary<string, string> errorCodeLookUp;
        #endregion

        #region Private Properties
        /// <summary>
        /// Log message repository.
        /// </summary>
        private readonly ILogMessageRepository messageRepository;
        #endregion

        #region Public Events

        /// <summary>
        /// PortClosed event handler.
        /// </summary>
        public event EventHandler PortClosed;

        #endregion




        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public OnlineOperationsService(ILogMessageRepository messageRepository)
        {
            try
            {
                this.messageRepository = messageRepository;
                // The layer is created with the serial-port type here, but InitializeService later
                // hands it the mode chosen by the caller, along with the baud rate and timeout set
                // below.
                this.applicationLayer7 = new ApplicationLayer7(CommunicationType.SerialPort);
                // No method in this class changes the timeout or the baud rate after construction,
                // so every InitializeService call passes the same two values to the layer.
                this.communicationTimeout = 100;
                this.baudRate = 38400;
                // The lookup has to exist before any command runs, because ProcessAndLogError
                // reads it without creating it.
                this.InitializeErrorCodeLookUp();

                // Subscribing once here is enough: UpdateCommunicationModeOfHeader reuses the same
                // layer object, so the forwarding keeps working after a change of transport.
                applicationLayer7.PortClosed += this.ApplicationLayer7_PortClosed;
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion

        public void UpdateCommunicationModeOfHeader(CommunicationType communicationType, int portNumber = 0, string ipAddress = null, int? usbDeviceAddress = null)
        {
            // Clearing the flag first is required, because InitializeService does nothing while
            // isInitialized is true; without this step the new mode, port, address or USB device
            // would be ignored.
            this.isInitialized = false;

            // The current link is closed before the layer is initialized again for the new
            // transport.
            applicationLayer7.CloseConnection();

            InitializeService(communicationType, portNumber, ipAddress, usbDeviceAddress);
        }

        /// <summary>
        /// PortClosed event handler.
        /// </summary>
        /// <param eventkey="sender"></param>
        private void ApplicationLayer7_PortClosed(object sender, EventArgs e)
        {
            // The layer's own sender is passed on rather than this service, so handlers see the
            // application layer as the source of the event.
            this.PortClosed?.Invoke(sender, e);
        }


        #region Private Methods
        /// <summary>
        /// Tries to reopen the connection, retrying while the device reports that it is disconnected.
        /// </summary>
        private void TryReconnectDevice()
        {
            // Up to five DeviceDisconnectedException failures in a row are tolerated; after the
            // fifth the loop ends and the method returns without reporting anything. Exceptions of
            // any other type escape to the caller.
            int remainingAttempts = 5;
            do
            {
                try
                {
                    this.applicationLayer7.OpenConnection();
                    // After a successful open the counter is reset and the break below exits the
                    // loop, so the first success ends the retries.
                    remainingAttempts = 5;
                }
                catch (DeviceDisconnectedException)
                {
                    remainingAttempts--;
                    // The continue jumps to the while test, so the remaining count decides whether
                    // OpenConnection is tried again; the break is reached only after a successful
                    // open.
                    continue;
                }
                break;
            } while (remainingAttempts > 0);
        }

        /// <summary>
        /// This method clears the errorCodeLookUp and adds all the existing error codes against the error message.
        /// </summary>
        private void InitializeErrorCodeLookUp()
        {
            // Keys are four uppercase hex digits, the same form ProcessAndLogError builds with
            // ToString("X4"). For example, a status pair of 0x0B, 0x00 becomes "000B" and finds
            // the configuration verify message. Codes missing from this table produce no log
            // entry. The table is rebuilt from the resources each time this method runs.
            this.errorCodeLookUp = new Dictionary<string, string>
            {
                { "0000", Resources.ServiceExecutedSuccessfully },
                { "0001", Resources.ConnectCommandIsIssuedWhenHeaderIsAlreadyConnected},
                { "0002", Resources.DisonnectCommandIsIssuedWhenHeaderIsAlreadyDisconnected},
                { "0003", Resources.InvalidMemoryOffset},
                { "0004", Resources.InvalidMemoryType},
                { "0005", Resources.InvalidSize},
                { "0006", Resources.WriteForcedOutputListCommand},
                { "0007", Resources.NoSDORequestIsRegistered},
                { "0008", Resources.SDORequestIsNotExecuted},
                { "0009", Resources.ErrorOccurredDuringSDORequestExecution},
                { "000A", Resources.InvalidServiceIdentifierDetected},
                { "000B", Resources.ConfigurationVerifyError},
                { "000C", Resources.ParameterListFullCannotAddNewParameter},
                { "000D", Resources.OutputForceListFullCannotAddNewOutputForceValue},
                { "000E", Resources.FileUploadError},
                { "000F", Resources.DownloadFailSerialFlashError},
                { "0010", Resources.RegisterSDORequestIsFailed},
                { "0011", Resources.RegisterSDORequestIsSuccessful},
                { "0012", Resources.CommunicationServiceNotSupportedByModule},
                { "0013", Resources.LoadcellErrorDetected},
                { "0014", Resources.FactoryCalibrationNoCcompleted}
            };

        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Initializes the online operation service. This service enable the code module to communicate to targeted header.
        /// </summary>
        /// <param name="communicationMode"></param>
        public void InitializeService(CommunicationType communicationMode, int portNumber = 0, string ipAddress = null, int? usbDeviceAddress = null)
        {
            try
            {
                // Once initialization has succeeded, later calls are ignored until
                // UpdateCommunicationModeOfHeader clears the flag.
                if (!this.isInitialized)
                {
                    this.applicationLayer7.Initialize(communicationMode, portNumber, this.baudRate, this.communicationTimeout, ipAddress, usbDeviceAddress);
                    // The flag is set only after Initialize returns; if it throws, the flag stays
                    // false and the next call tries again.
                    this.isInitialized = true;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        #region Commands

        /// <summary>
        /// Executes disconnect service.
        /// </summary>
        /// <returns>true if succeeds, false if fails.</returns>
        public async Task<bool> DisconnectService()
        {
            var isDisconnected = false;
            try
            {
                // The reply is the layer's raw status pair. A null or empty reply counts as not
                // disconnected and is not logged.
                var data = await this.applicationLayer7?.DisconnectService();

                if (data == null || data.Length == 0)
                {
                    return false;
                }

                // Two outcomes count as disconnected: both status bytes equal NoError, or the
                // first byte is 0x02 (the already-disconnected code, key "0002") and the second
                // equals NoError. Disconnecting a header that is already disconnected is therefore
                // not treated as a failure.
                if ((data[0] == (byte)ErrorType.NoError && data[1] == (byte)ErrorType.NoError) ||
                    (data[1] == (byte)ErrorType.NoError && data[0] == AlreadyDisconnectedErrorCode))
                {
                    isDisconnected = true;
                }
                else
                {
                    // Any other pair is logged. Only the first two bytes are passed, so the lookup
                    // sees just the status.
                    ProcessAndLogError(data.Take(2).ToArray());
                    isDisconnected = false;
                }
            }
            catch (Exception)
            {
                throw;
            }

            return isDisconnected;

        }
        public async Task<bool> ResetHeaderService()
        {
            try
            {
                // Unlike most commands here, a failing status is returned as false without being
                // logged.
                var data = await this.applicationLayer7.ResetHeaderService();

                if (data == null || data.Length == 0)
                {
                    return false;
                }

                if (data[0] == (byte)ErrorType.NoError && data[1] == (byte)ErrorType.NoError)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Executes request header info service.
        /// </summary>
        public async Task<HeaderVersionInfo> RequestHeaderInfoService()
        {
            try
            {
                // Reply layout by offset: 0-1 status, 2-3 vendor id as low and high byte, 4-20 a
                // 17-byte ordering code, and 21-44 a 24-byte version block, of which the first 12
                // bytes are read below.
                var data = await this.applicationLayer7.RequestHeaderInfoService();

                if (data == null || data.Length == 0)
                {
                    return null;
                }

                if (data[0] == (byte)ErrorType.NoError && data[1] == (byte)ErrorType.NoError)
                {
                    var vendorId = data.Skip(2).Take(2).ToArray();
                    var orderId = data.Skip(4).Take(17).ToArray();
                    var version = data.Skip(21).Take(24).ToArray();
                    // The 17 bytes are decoded as UTF-8 as they stand, so any NUL padding stays in
                    // the string; TargetHeaderAndVersionCheck strips it before comparing.
                    var headerOrderCode = Encoding.UTF8.GetString(orderId.ToArray());

                    // Each single byte goes through ByteArrayToInt, which zero-pads it, so byte
                    // 0x2A becomes 42. A reply too short to hold a byte gives an empty slice,
                    // which reads as 0. The low and high values are then handed to VendorIDJoiner.
                    var vendorIdLow = ByteArrayToInt(vendorId.Take(1).ToArray());
                    var vendorIdHigh = ByteArrayToInt(vendorId.Skip(1).Take(1).ToArray());
                    var vendorIdJoined = Decompiler.VendorIDJoiner(vendorIdLow, vendorIdHigh);


                    // Bytes 0-3 of the version block are the device version parts, passed to
                    // VersionJoiner in this order.
                    var m_x = ByteArrayToInt(version.Take(1).ToArray());
                    var m_y = ByteArrayToInt(version.Skip(1).Take(1).ToArray());
                    var m_z = ByteArrayToInt(version.Skip(2).Take(1).ToArray());
                    var variant = ByteArrayToInt(version.Skip(3).Take(1).ToArray());
                    var deviceVersion = Decompiler.VersionJoiner(m_x, m_y, m_z, variant);

                    // Bytes 4-7 of the version block give the hardware version.
                    var h_x = ByteArrayToInt(version.Skip(4).Take(1).ToArray());
                    var h_y = ByteArrayToInt(version.Skip(5).Take(1).ToArray());
                    var h_z = ByteArrayToInt(version.Skip(6).Take(1).ToArray());
                    var h_v = ByteArrayToInt(version.Skip(7).Take(1).ToArray());
                    var hardwareVersion = Decompiler.VersionJoiner(h_x, h_y, h_z, h_v);

                    // Bytes 8-11 give the firmware version; bytes 12-23 of the block are not read.
                    var fwx = ByteArrayToInt(version.Skip(8).Take(1).ToArray());
                    var fwy = ByteArrayToInt(version.Skip(9).Take(1).ToArray());
                    var fwz = ByteArrayToInt(version.Skip(10).Take(1).ToArray());
                    var fwv = ByteArrayToInt(version.Skip(11).Take(1).ToArray());
                    var firmwareVersion = Decompiler.VersionJoiner(fwx, fwy, fwz, fwv);

                    return new HeaderVersionInfo()
                    {
                        HeaderVendorId = vendorIdJoined,
                        HeaderOrderingCode = headerOrderCode,
                        DeviceVersion = deviceVersion,
                        HardwareVersion = hardwareVersion,
                        FirmwareVersion = firmwareVersion
                    };
                }
                else
                {
                    // A failing status returns null without logging, the same result as an empty
                    // reply, so callers cannot tell the two apart.
                    return null;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Executes clear forced output list service.
        /// </summary>
        public async Task<bool> ClearForcedOutputListService(int numberOfParametersToBeCleared, byte[] serviceData)
        {
            bool isClearedForcedOutputList = false;
            try
            {
                // Exceptions from the layer or from reading the reply are swallowed and reported
                // as false, and a failing status is not logged.
                var data = await this.applicationLayer7.ClearForcedOutputListService(numberOfParametersToBeCleared, serviceData);

                if (data == null || data.Length == 0)
                {
                    return false;
                }

                if (data[0] == (byte)ErrorType.NoError && data[1] == (byte)ErrorType.NoError)
                {
                    isClearedForcedOutputList = true;
                }
            }
            catch (Exception)
            {
                isClearedForcedOutputList = false;
            }
            return isClearedForcedOutputList;
        }

        public async Task<bool> ClearOnlineWriteParameterListService(int numberOfParametersToBeCleared, byte[] serviceData)
        {
            bool isClearedOnlineParameterList = false;
            try
            {
                // The checks match ClearForcedOutputListService, but here exceptions are rethrown
                // to the caller instead of becoming false.
                var data = await this.applicationLayer7.ClearOnlineWriteParameterListService(numberOfParametersToBeCleared, serviceData);

                if (data == null || data.Length == 0)
                {
                    return false;
                }

                if (data[0] == (byte)ErrorType.NoError && data[1] == (byte)ErrorType.NoError)
                {
                    isClearedOnlineParameterList = true;
                }
            }
            catch (Exception)
            {
                isClearedOnlineParameterList = false;
                throw;
            }
            return isClearedOnlineParameterList;
        }

        /// <summary>
        /// Executes start configuration data download service.
        /// </summary>
        public async Task<bool> StartConfigurationDataDownloadService()
        {
            try
            {
                // A failing status is logged before false is returned.
                var data = await this.applicationLayer7.StartConfigurationDataDownloadService();

                if (data == null || data.Length == 0)
                {
                    return false;
                }

                if (data[0] == (byte)ErrorType.NoError && data[1] == (byte)ErrorType.NoError)
                {
                    return true;
                }
                else
                {
                    ProcessAndLogError(data.Take(2).ToArray());
                    return false;
                }
            }
            catch (Exception)
            {
                // Any exception, including one from the layer, is turned into false.
                return false;
            }
        }

        public async Task<int> StartUploadConfigurationDataServiceAsync()
        {
            try
            {


                // The result is the size the header reports for the coming upload, or 0 when the
                // reply is empty or the status fails.
                var data = await this.applicationLayer7.StartUploadConfigurationDataServiceAsync();

                if (data == null || data.Length == 0)
                {
                    return 0;
                }

                if (data[0] == (byte)ErrorType.NoError && data[1] == (byte)ErrorType.NoError)
                {
                    // Everything after the status pair goes to ByteArrayToInt, which reads at most
                    // its first four bytes in machine byte order. On a little-endian machine,
                    // bytes 00 10 00 00 give 0x1000 = 4096, and a two-byte tail 00 01 is padded
                    // and gives 256.
                    var filesize = data.Skip(2).Take(data.Length).ToArray();
                    return ByteArrayToInt(filesize);
                }
                else
                {

                    ProcessAndLogError(data.Take(2).ToArray());
                    return 0;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public async Task<byte[]> UploadConfigurationForVerification(int fileSize)
        {
            try
            {

                var data = await applicationLayer7.UploadConfigurationForVerification(fileSize);
                // The first two bytes are dropped without checking them, so whatever follows is
                // returned even when the status fails, and a null reply stays null.
                // Take(data.Length) after Skip(2) keeps all the remaining bytes.
                return data?.Skip(2).Take(data.Length).ToArray();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<byte[]> UploadConfigurationDataServiceAsync(int fileSize, Action<int, int> progressCallBack, CancellationToken cancellationToken)
        {
            try
            {
                var data = await this.applicationLayer7.UploadConfigurationDataServiceAsync(fileSize, progressCallBack, cancellationToken);
                // The reply is stripped the same way as in UploadConfigurationForVerification; the
                // progress callback and the cancellation token go to the layer unchanged.
                return data?.Skip(2).Take(data.Length).ToArray();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Executes upload configuration data service.
        /// </summary>
        public byte[] UploadConfigurationService()
        {
            try
            {
                var data = new byte[] { };

                // Reading .Result blocks the calling thread until the upload finishes. The reply
                // is returned whole, status bytes included. If the service was never initialized,
                // an empty array comes back without contacting the layer.
                if (this.isInitialized)
                {
                    return this.applicationLayer7.UploadConfigurationDataService().Result;
                }

                return data;
            }
            catch (Exception)
            {
                // Any exception, including the AggregateException that .Result raises for a
                // faulted task, is turned into an empty array.
                return new byte[] { };
            }
        }

        /// <summary>
        /// Executes verify configuration data service.
        /// </summary>
        public async Task<bool> VerifyConfigurationDataServiceAsync()
        {
            var isVerified = false;
            try
            {
                var data = await this.applicationLayer7.VerifyConfigurationDataService();
                if (data == null || data.Length == 0)
                {
                    return false;
                }

                // A failing status gives false without logging, and an exception also gives false.
                if (data[0] == (byte)ErrorType.NoError && data[1] == (byte)ErrorType.NoError)
                {
                    isVerified = true;
                }
                else
                {
                    isVerified = false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return isVerified;
        }

        /// <summary>
        /// Executes connect service.
        /// </summary>
        public async Task<Tuple<bool, bool, bool, bool, bool, byte[]>> ConnectService(string orderingCode, string version)
        {
            // Tuple order: Item1 connected, Item2 configuration data invalid, Item3 output test
            // mode enabled, Item4 forced output detected, Item5 dynamic parameters with value
            // detected, Item6 checksum. The default is all false with two zero checksum bytes.
            var isConnected = false;
            // This starts true and is changed by TargetHeaderAndVersionCheck only when the check
            // fails; it chooses which log message is written in the mismatch branch.
            bool isOrderingCodeMismatched = true;
            var defaultResult = new Tuple<bool, bool, bool, bool, bool, byte[]>(false, false, false, false, false, new byte[2]);
            var configDataInvalid = false;
            var forcedOutputDetected = false;
            var dynamicParamswithValueDetected = false;
            var outputTestModeEnabled = false;

            var checksum = new byte[2];

            string targetHeaderVersion;
            string targetHeaderOrderingCode;
            try
            {
                // The header is identified first. If that returns null, the default result comes
                // back without a connect being sent.
                var reponse = await RequestHeaderInfoService();
                if (reponse == null)
                {
                    return defaultResult;
                }
                targetHeaderOrderingCode = reponse.HeaderOrderingCode;
                targetHeaderVersion = reponse.DeviceVersion;
            }
            catch (Exception)
            {
                throw;
            }

            // An ArgumentNullException from the check, caused by an empty configured or reported
            // ordering code, is not caught here and reaches the caller.
            if (this.TargetHeaderAndVersionCheck(orderingCode, version, targetHeaderOrderingCode, targetHeaderVersion, ref isOrderingCodeMismatched))
            {
                try
                {
                    var data = await this.applicationLayer7.ConnectService();

                    if (data == null || data.Length == 0)
                    {
                        return defaultResult;
                    }

                    // If already connected, disconnect and connect again
                    if (data[1] == (byte)ErrorType.NoError && data[0] == (byte)ErrorType.AlreadyConnectedOrDisconnected)
                    {
                        // The disconnect reply is not examined. The second connect reply replaces
                        // the first and is evaluated below.
                        await this.applicationLayer7.DisconnectService();
                        data = await this.applicationLayer7.ConnectService();
                    }

                    if (data[0] == (byte)ErrorType.NoError && data[1] == (byte)ErrorType.NoError)
                    {
                        isConnected = true;
                    }
                    else
                    {
                        isConnected = false;
                        ProcessAndLogError(data.Take(2).ToArray());
                    }

                    // Convert the byte array to BitArray
                    var bits = new System.Collections.BitArray(data?.Skip(2).Take(2).ToArray());

                    // The two bytes after the status are read as flags. BitArray numbers bits from
                    // the lowest bit of the first byte, so bytes 05 00 set bits 0 and 2, giving
                    // configuration data invalid and forced output detected. Two bytes give 16
                    // bits and one byte gives 8, so the test passes whenever a flag byte is
                    // present. The flags are read even when the status failed.
                    if (bits.Length > 4)
                    {
                        configDataInvalid = bits[0];
                        outputTestModeEnabled = bits[1];
                        forcedOutputDetected = bits[2];
                        dynamicParamswithValueDetected = bits[3];

                        // The checksum is everything from byte 4 on, whatever its length, and
                        // replaces the two-byte default.
                        checksum = data.Skip(4).ToArray();
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                // The tuple order differs from the bit order: Item3 takes bit 1 and Item4 takes
                // bit 2.
                defaultResult = new Tuple<bool, bool, bool, bool, bool, byte[]>(isConnected, configDataInvalid, outputTestModeEnabled, forcedOutputDetected, dynamicParamswithValueDetected, checksum);
            }
            else
            {
                // If Target Header/Version is different from the one defined
                var disConnected = await this.DisconnectService();
                // Item1 is the inverse of the disconnect result, so in this branch it is true only
                // when the disconnect failed. The flags stay false and the checksum stays two zero
                // bytes.
                isConnected = !disConnected;
                defaultResult = new Tuple<bool, bool, bool, bool, bool, byte[]>(isConnected, configDataInvalid, outputTestModeEnabled, forcedOutputDetected, dynamicParamswithValueDetected, checksum);
                if (isOrderingCodeMismatched)
                {
                    // The ordering codes differ. The message gets the reported code and version
                    // first, then the configured ones.
                    this.messageRepository.AddNewMessage(string.Format(Resources.TargetHeaderIsDifferentThanConfiguredInProject, targetHeaderOrderingCode, targetHeaderVersion, orderingCode, version), MessageTypes.Error);
                }
                else
                {
                    // The ordering codes match, so the version check alone failed.
                    this.messageRepository.AddNewMessage(string.Format(Resources.ConfiguredHeaderIsIncompatibleWithTargetHeader, targetHeaderOrderingCode, targetHeaderVersion, orderingCode, version), MessageTypes.Error);
                }

            }
            return defaultResult;

        }

        /// <summary>
        /// Executes error processing and logging.
        /// </summary>
        private void ProcessAndLogError(byte[] errorCodeBytes)
        {
            // Reversing on big-endian machines makes the value independent of byte order: it is
            // the first byte plus 256 times the second. For example, 0x02, 0x00 gives 2, formatted
            // as "0002". The reversal changes the passed array, and callers pass a fresh copy made
            // with Take.
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(errorCodeBytes);
            }
            ushort modcode = BitConverter.ToUInt16(errorCodeBytes, 0);
            var message = modcode.ToString("X4");
            // Codes without an entry in the lookup are dropped without any message.
            if (errorCodeLookUp.ContainsKey(message))
            {
                this.messageRepository.AddNewMessage(this.errorCodeLookUp[message], MessageTypes.Error);
            }
        }
        #endregion

        /// <summary>
        /// This method verifies the IdentNumber of target header and version of the target header.
        /// </summary>
        bool TargetHeaderAndVersionCheck(string sOrderingCode, String sVersion, string tOrderingCode, string tVersion, ref bool isOrderingCodeMismatched)
        {
            // Both ordering codes must be non-empty. The version strings are not checked here and
            // go to FileUtility.CompareVersion as given.
            if (String.IsNullOrEmpty(sOrderingCode))
                throw new ArgumentNullException(nameof(sOrderingCode), String.Format("Parameter Null or Empty: {0}", nameof(sOrderingCode)));

            if (String.IsNullOrEmpty(tOrderingCode))
                throw new ArgumentNullException(nameof(tOrderingCode), String.Format("Parameter Null or Empty: {0}", nameof(tOrderingCode)));

            // NULs are removed only from the reported code, which can carry padding from its
            // 17-byte field. Both codes are then compared case-insensitively after trimming, so
            // "ABC-1 " matches "abc-1\0\0".
            string strOrderingCode = tOrderingCode.Replace("\0", string.Empty);
            if (sOrderingCode.ToLower().Trim() == strOrderingCode.ToLower().Trim()
              && FileUtility.CompareVersion(sVersion, tVersion))
            {
                return true;
            }
            else if (sOrderingCode.ToLower().Trim() != strOrderingCode.ToLower().Trim())
            {
                // Different ordering codes lead to the message about a different target header.
                isOrderingCodeMismatched = true;
            }
            else
            {
                // The codes match but the version check failed, which leads to the incompatibility
                // message. When the check passes, the flag is left as the caller set it.
                isOrderingCodeMismatched = false;
            }
            return false;
        }

        /// <summary>
        /// Executes Enable Disable Output Test Service.
        /// </summary>
        /// <param name="enable"></param>
        /// <returns></returns>
        public async Task<bool> EnableDisableOutputTestService(bool enable)
        {
            try
            {
                var data = await this.applicationLayer7.EnableDisableOutputTestService(enable);

                if (data == null || data.Length == 0)
                {
                    return false;
                }

                // Success requires both status bytes to equal NoError; any other pair is logged
                // and gives false.
                if (data[0] == (byte)ErrorType.NoError && data[1] == (byte)ErrorType.NoError)
                {
                    return true;
                }
                else
                {
                    ProcessAndLogError(data.Take(2).ToArray());
                    return false;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Executes Get Forced Output List Service.
        /// </summary>
        /// <returns></returns>
        public int GetForcedOutputListService(out byte[] forcedOutputList)
        {
            int forcedParameterCount = 0;
            forcedOutputList = null;
            try
            {
                // Reading .Result blocks the calling thread until the layer replies.
                var data = this.applicationLayer7?.GetForcedOutputListService().Result;

                if (data == null || data.Length == 0)
                {
                    return forcedParameterCount;
                }

                // On a failing status the error is logged, the count stays 0 and the out array
                // stays null.
                if (data[0] == (byte)ErrorType.NoError && data[1] == (byte)ErrorType.NoError)
                {
                    // Byte 2 is the count, and the entries follow from byte 3. For example, a
                    // reply of status, 0x03 and then further bytes returns 3 and hands back every
                    // byte after index 2. When the count is 0 the out array stays null.
                    forcedParameterCount = Convert.ToInt32(data[2]);
                    if (forcedParameterCount > 0)
                    {
                        forcedOutputList = data.Skip(3).ToArray();
                    }
                    else
                    {
                        return forcedParameterCount;
                    }
                }
                else
                {
                    ProcessAndLogError(data.Take(2).ToArray());
                }
            }
            catch (Exception)
            {
                throw;
            }
            return forcedParameterCount;
        }

        /// <summary>
        /// Executes Download Configuration Data Service.
        /// </summary>
        /// <param name="configData"></param>
        public byte[] DownloadConfigurationDataService(byte[] configData, Action<int, int> progressCallBack, CancellationToken cancellationToken)
        {
            try
            {
                // The layer's reply is returned as it comes, with no status check or logging.
                return this.applicationLayer7.DownloadConfigurationDataService(configData, progressCallBack, cancellationToken);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public Task<byte[]> DownloadConfigurationDataServiceAsync(byte[] serviceData, Action<int, int> byteSentCallback, CancellationToken cancellationToken)
        {
            try
            {
                // The task is returned without being awaited, so this catch only sees exceptions
                // thrown before the task is created; later failures surface when the caller awaits
                // it.
                return this.applicationLayer7.DownloadConfigurationDataServiceAsync(serviceData, byteSentCallback, cancellationToken);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<byte[]> ReadMemoryServiceAsync(IXRIFEN.MIO.Infrastructure.MemoryType memoryType, int offset, short length)
        {
            try
            {
                // The infrastructure memory type is cast to the communication layer type: values 1
                // to 8 name the same areas, and the byte goes to the device unchanged.
                IXRIFEN.CommComponent.MemoryType memType = (IXRIFEN.CommComponent.MemoryType)memoryType;

                var data = await this.applicationLayer7.ReadMemoryServiceAsync(memType, offset, length);

                if (data == null || data.Length == 0)
                {
                    return new byte[] { };
                }

                // On success the bytes after the status pair are returned. Empty or failing
                // replies give an empty array, and failures are also logged.
                if (data[0] == (byte)ErrorType.NoError && data[1] == (byte)ErrorType.NoError)
                {
                    return data.Skip(2).ToArray();
                }
                else
                {
                    ProcessAndLogError(data.Take(2).ToArray());
                    return new byte[] { };
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Executes generic ReadMemoryService.
        /// </summary>
        /// <returns></returns>
        public byte[] ReadMemoryService(IXRIFEN.MIO.Infrastructure.MemoryType memoryType, int offset, int length)
        {
            try
            {
                IXRIFEN.CommComponent.MemoryType memType = (IXRIFEN.CommComponent.MemoryType)memoryType;

                // This synchronous version casts and handles the reply the same way as
                // ReadMemoryServiceAsync, but takes the length as an int.
                var data = this.applicationLayer7.ReadMemoryService(memType, offset, length);

                if (data == null || data.Length == 0)
                {
                    return new byte[] { };
                }

                if (data[0] == (byte)ErrorType.NoError && data[1] == (byte)ErrorType.NoError)
                {
                    return data.Skip(2).ToArray();
                }
                else
                {
                    ProcessAndLogError(data.Take(2).ToArray());
                    return new byte[] { };
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Executes generic WriteMemoryService.
        /// </summary>
        /// <returns></returns>
        public byte[] WriteMemoryService(IXRIFEN.MIO.Infrastructure.MemoryType memoryType, int offset, short length, byte[] data)
        {
            try
            {
                IXRIFEN.CommComponent.MemoryType memType = (IXRIFEN.CommComponent.MemoryType)memoryType;

                // The bytes after a successful status are returned. A failing status is logged and
                // gives an empty array, the same result as an empty reply.
                var response = this.applicationLayer7.WriteMemoryService(memType, offset, length, data);

                if (response == null || response.Length == 0)
                {
                    return new byte[] { };
                }

                if (response[0] == (byte)ErrorType.NoError && response[1] == (byte)ErrorType.NoError)
                {
                    return response.Skip(2).ToArray();
                }
                else
                {
                    ProcessAndLogError(response.Take(2).ToArray());
                    return new byte[] { };
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Executes Get Forced Output List Service.
        /// </summary>
        /// <returns></returns>
        public async Task<byte[]> GetForcedOutputListServiceAsync()
        {
            try
            {
                var data = await this.applicationLayer7.GetForcedOutputListService();

                // The payload keeps the count byte at index 0, followed by the entries, unlike
                // GetForcedOutputListService, which splits them. A null or empty reply fails when
                // it is indexed here, and the exception is rethrown.
                if (data[0] != (byte)ErrorType.NoError || data[1] != (byte)ErrorType.NoError)
                {
                    ProcessAndLogError(data.Take(2).ToArray());
                    return new byte[] { };
                }

                return data.Skip(2).ToArray();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Executes Get Online Write Parameter List Service.
        /// </summary>
        /// <returns></returns>
        public async Task<byte[]> GetOnlineWriteParameterListServiceAsync()
        {
            try
            {
                var data = await this.applicationLayer7.GetOnlineWriteParameterListService();

                // The payload is returned from byte 2 on, in the same way as
                // GetForcedOutputListServiceAsync.
                if (data[0] != (byte)ErrorType.NoError || data[1] != (byte)ErrorType.NoError)
                {
                    ProcessAndLogError(data.Take(2).ToArray());
                    return new byte[] { };
                }

                return data.Skip(2).ToArray();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns an int for corresponding byte array.
        /// </summary>
        /// <param eventkey="ba"></param>
        /// <returns></returns>
        public int ByteArrayToInt(byte[] ba)
        {
            // Arrays shorter than four bytes are zero-padded at the end and read in machine byte
            // order, so {0x34, 0x12} gives 0x1234 = 4660 on a little-endian machine, and an empty
            // array gives 0. Longer arrays only contribute their first four bytes.
            if (ba.Length < 4)
            {
                var ba1 = new byte[4];
                ba.CopyTo(ba1, 0);
                return BitConverter.ToInt32(ba1, 0);
            }
            return BitConverter.ToInt32(ba, 0);
        }

        /// <summary>
        /// Executes write parameters service.
        /// </summary>
        /// <param name="numberOfParams"></param>
        /// <param name="serviceData"></param>
        /// <returns></returns>
        public async Task<bool> WriteParametersServiceAsync(int numberOfParams, byte[] serviceData)
        {
            try
            {
                var data = await this.applicationLayer7.WriteParametersService(numberOfParams, serviceData);

                // The result is true only when both status bytes equal NoError; otherwise the
                // status is logged.
                if (data[0] != (byte)ErrorType.NoError || data[1] != (byte)ErrorType.NoError)
                {
                    ProcessAndLogError(data.Take(2).ToArray());
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Excecutes Get parameter write status service.
        /// </summary>
        /// <param name="serviceData"></param>
        /// <returns></returns>
        public async Task<byte[]> GetParameterWriteStatusService(int numberOfParams, byte[] serviceData)
        {
            try
            {
                var data = await this.applicationLayer7.GetParameterWriteStatusService(numberOfParams,
                 serviceData);

                // On success the bytes after the status are returned; a failing status is logged
                // and gives an empty array.
                if (data[0] != (byte)ErrorType.NoError || data[1] != (byte)ErrorType.NoError)
                {
                    ProcessAndLogError(data.Take(2).ToArray());
                    return new byte[] { };
                }

                return data.Skip(2).ToArray();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<byte[]> ScanIOModulesService()
        {
            try
            {
                // The raw reply, status bytes included, is returned. Any exception becomes an
                // empty array.
                return await this.applicationLayer7.ScanIOModulesService();
            }
            catch (Exception)
            {
                return new byte[] { };
            }
        }

        /// <summary>
        /// Executes write forced output list service.
        /// </summary>
        /// <param name="numberOfParams"></param>
        /// <param name="serviceData"></param>
        /// <returns></returns>
        public async Task<bool> WriteForcedOutputListService(int numberOfParams, byte[] serviceData)
        {
            try
            {
                var data = await this.applicationLayer7.WriteForcedOutputListService(numberOfParams, serviceData);

                // Both status bytes must equal NoError; any other pair is logged and gives false.
                if (data[0] == (byte)ErrorType.NoError && data[1] == (byte)ErrorType.NoError)
                {
                    return true;
                }
                else
                {
                    ProcessAndLogError(data.Take(2).ToArray());
                    return false;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<byte[]> ReadHeaderSlotPosition()
        {
            try
            {
                var data = await this.applicationLayer7.ReadHeaderSlotPosition();

                if (data == null || data.Length == 0)
                {
                    return null;
                }

                if (data[0] == (byte)ErrorType.NoError && data[1] == (byte)ErrorType.NoError)
                {
                    // Four bytes after the status are returned. Empty or failing replies give null
                    // without logging.
                    return data.Skip(2).Take(4).ToArray();
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<byte[]> SwitchHeaderStatus()
        {
            try
            {
                // The reply is returned whole, status included; only an empty reply is turned into
                // null.
                var data = await this.applicationLayer7.SwitchHeaderStatus();

                if (data == null || data.Length == 0)
                {
                    return null;
                }

                return data;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Executes Register SDO Request Service.
        /// </summary>
        /// <param name="sdoOperation"></param>
        /// <param name="serviceData"></param>
        /// <returns></returns>
        public async Task<byte[]> ExecuteRegisterSDORequestServiceAsync(SDOOperation sdoOperation, byte[] serviceData)
        {
            try
            {
                // The layer's reply is returned unchanged, status bytes included.
                return await this.applicationLayer7.RegisterSDORequestService(sdoOperation, serviceData);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<Tuple<string, byte[]>> ExecuteReadSDORequestResultServiceAsync(byte[] serviceData, bool isDelayRequired = false)
        {
            try
            {
                var responseData = await this.applicationLayer7.ReadSDORequestResultService(serviceData, isDelayRequired);

                // The tuple pairs the status as a four-digit hex string with the whole reply,
                // status bytes included. Callers can compare the string with the codes used in
                // errorCodeLookUp, such as "0011" for a successful SDO registration.
                return this.PrepareResponseData(responseData);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Prepares the SDO operation response.
        /// </summary>
        /// <param eventkey="data"></param>
        /// <returns></returns>
        private Tuple<string, byte[]> PrepareResponseData(byte[] data)
        {
            try
            {
                // The status becomes a string the same way as in ProcessAndLogError, so 0x07, 0x00
                // becomes "0007". The reversal acts on the Take copy, so data is left unchanged. A
                // reply shorter than two bytes makes BitConverter.ToUInt16 throw.
                var errorCode = data.Take(2).ToArray();
                if (!BitConverter.IsLittleEndian)
                {
                    Array.Reverse(errorCode);
                }
                ushort modcode = BitConverter.ToUInt16(errorCode, 0);
                var message = modcode.ToString("X4");
                return new Tuple<string, byte[]>(message, data);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<byte[]> ExecuteReadCalibrationSettingsServiceAsync(byte slotNumber = 0)
        {
            // This calibration wrapper and those below pass their arguments to the layer and
            // return its raw reply, with no status check, logging or exception handling. Slot 0 is
            // the default slot.
            return await this.applicationLayer7.ReadCalibrationSettingsServiceAsync(slotNumber);
        }

        public async Task<byte[]> ExecuteSwitchOrExitCalibrationModeServiceAsync(byte calibrationMode, byte slotNumber = 0)
        {
            return await this.applicationLayer7.SwitchOrExitCalibrationModeServiceAsync(calibrationMode, slotNumber);
        }

        public async Task<byte[]> ExecuteSetCalibrationMethodServiceAsync(byte slotNumber = 0, byte calibrationmethod = 0x01)
        {
            // The calibration method defaults to 0x01 when the caller leaves it out.
            return await this.applicationLayer7.SetCalibrationMethodAsync(slotNumber, calibrationmethod);
        }

        public async Task<byte[]> ExecuteRecordCalibrationPointServiceAsync(uint calibrateWeight, byte slotNumber = 0, byte calibrationPoint = 1)
        {
            // The recorded point defaults to 1 when the caller leaves it out.
            return await this.applicationLayer7.RecordCalibrationPointServiceAsync(calibrateWeight, slotNumber, calibrationPoint);
        }

        public async Task<byte[]> ExecuteSaveCalibrationServiceAsync(byte slotNumber, byte calibrationtype, uint zeroPointWeight, int zeroPointRawCount, uint span1PointWeight, int span1PointRawCount, uint span2PointWeight, int span2PointRawCount)
        {
            // The weights and raw counts for the zero, span 1 and span 2 points are forwarded in
            // the order they were received.
            return await this.applicationLayer7.SaveCalibrationServiceAsync(slotNumber, calibrationtype, zeroPointWeight,
              zeroPointRawCount, span1PointWeight, span1PointRawCount, span2PointWeight, span2PointRawCount);
        }

        public async Task<byte[]> ExecuteReadCalibrationDataServiceAsync(byte slotNumber, byte calibrationType)
        {
            return await this.applicationLayer7.ReadCalibrationDataServiceAsync(slotNumber, calibrationType);
        }

        /// <summary>
        /// RequestConfigurationInfoService to check details of Active 
        /// plug-in (headers,Profibus master,Modbus master) either through Charx slot mechanism or Fieldbus.
        /// </summary>
        /// <returns></returns>
        public async Task<byte[]> RequestConfigurationInfoServiceAsync(int fieldbusIdentifier)
        {
            try
            {
                // The raw reply is returned with no status check; only a null or empty reply
                // becomes null.
                var data = await this.applicationLayer7.RequestConfigurationInfoServiceAsync(fieldbusIdentifier);

                if (data == null || data.Length == 0)
                {
                    return null;
                }
                return data;
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }
}
