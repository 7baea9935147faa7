/*
 * Builds request frames for a device, each a one-byte service code followed by that service's
 * parameters, and sends them through the TransportLayer4 instance created in the constructor. Most
 * requests go through CommunicateWithTransportLayer, which holds a shared lock for each exchange
 * and retries acknowledgement and driver failures. The async methods run that same path on a
 * thread-pool task. Configuration transfers are split into 2048-byte blocks and report progress
 * through the shared sentBytes and progress fields, which are reset when each transfer ends.
 * Callers initialize and open the connection before sending services, and DisconnectService closes
 * the connection once the device has replied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace IXRIFEN.CommComponent
{

	/// <summary>
	/// The ApplicationLayer7 class is used to define functions that wraps data read write functions using Transport layer.
	/// Transport layer is initilaized by any of the USB , RS485, Ethernet communication type.
	/// 
	/// Mutiple threads can call ApplicationLayer functions which are thread safe.
	/// Function call must be sequenctial, cannot call next function before completion of the request function call response and vice-versa.
	/// </summary>
	/// This class handles mutiple layers calling function in a sequence.
	public class ApplicationLayer7 : IApplicationLayer7, IDisposable
	{
		#region Variables
		/// <summary>
		/// Set once in the constructor and never reassigned, so re-initializing the communication
		/// type reuses this instance; Dispose releases it.
		/// </summary>
		private TransportLayer4 transportLayer4;
		/// <summary>
		/// Running byte count for the three progress-reporting transfer methods, reset to 0 in
		/// their finally blocks so the next transfer counts from zero.
		/// </summary>
		private int sentBytes;
		/// <summary>
		/// Percentage derived as sentBytes divided by the transfer's total size, times 100; reset
		/// together with sentBytes.
		/// </summary>
		private decimal progress;
		/// <summary>
		/// Guards every call to CommunicateWithLayer2 in this class, so only one request/response
		/// exchange is on the link at a time across threads.
		/// </summary>
		private object lockObject = new object();
		#endregion
		#region Constructor
        /// <summary>
        /// Set by Dispose(bool), which checks it first so that repeated Dispose calls do nothing.
        /// </summary>
        public bool Disposed { get; private set; }
		/// <summary>
		/// Initializes this Layer(4/7) class for initializing TransportLayer4 for communication
		/// 
		/// To communicate with a device, below three steps are mandatory
		/// 1. Create the Layer(4/7) object.
		/// 2. Initialize with the suitable Communication Type.
		/// 3. Open the connection
		/// </summary>
		public ApplicationLayer7(CommunicationType communicationType = CommunicationType.USB)
		{
			// Defaults to USB here, while InitializeCommunicationType defaults to Serial when
			// called without an argument.
			transportLayer4 = new TransportLayer4(communicationType);
			// Forwards the transport layer's close notification to this object's own PortClosed
			// subscribers.
			transportLayer4.PortClosed += TransportLayer4_PortClosed;
		}

        private void TransportLayer4_PortClosed(object sender, EventArgs e)
        {
			// The sender passed on is the transport layer, not this object; with no subscribers
			// nothing is raised.
			PortClosed?.Invoke(sender, e);
        }

        public event EventHandler PortClosed;
        #endregion

        #region Functional Methods 
        ///<inheritdoc/>
        /// <param name="communicationType">Serial or Ethernet or Ethernet via Hub or USB</param>
        public void InitializeCommunicationType(CommunicationType communicationType = CommunicationType.Serial)
        {
            // Re-initializes the existing transport layer rather than creating a new one, so the
            // lock and the subscription target stay the same.
            transportLayer4.InitializeCommunicationType(communicationType);
            // The earlier handler is removed before it is added again, so PortClosed is raised
            // once per close.
            transportLayer4.PortClosed -= TransportLayer4_PortClosed;
            transportLayer4.PortClosed += TransportLayer4_PortClosed;
		}

		///<inheritdoc/>
		///<exception cref="System.IO.IOException">Failed to access the device,If its used by some other application.</exception>
		///<exception cref="System.ArgumentNullException">The value of 'buffer' is null.</exception>
		///<exception cref="System.ArgumentException">offset and count describe an invalid range in buffer.</exception>
		public void CloseConnection()
		{
			// Each catch rethrows with a bare throw, which keeps the original stack trace; any
			// other exception type also propagates unchanged.
			try
			{
				transportLayer4.CloseConnection();
			}
			catch (System.IO.IOException)
			{
				throw;
			}
			catch (System.ArgumentNullException)
			{
				throw;
			}
			catch (System.ArgumentException)
			{
				throw;
			}
		}

		///<inheritdoc/>
		///<exception cref="System.ComponentModel.Win32Exception"></exception>
		public string[] GetCOMPorts()
		{
			// A Win32Exception from port enumeration reaches the caller unchanged.
			try
			{
				return transportLayer4.GetCOMPorts();
			}
			catch (System.ComponentModel.Win32Exception)
			{
				throw;
			}
		}

		/// <inheritdoc/>
		/// <param name="usbDeviceAddress">USB Debice Address</param>
		/// <remarks>
		///  input1 = portNumber <br />
		///  input2 = baudRate <br />
		///  input3 = timeout <br />
		///  input4 = ipAddress (Through hub) of the module<br />
		///  input5 = usbDeviceAddress<br />
		/// </remarks>
		/// <exception cref="System.ArgumentNullException">IP address can't be null in Ethernet via Hub Communication'</exception>
		public void Initialize(CommunicationType communicationType, int portNumber = 0, int baudRate = 9600, int timeout = 100, string ipAddress = null, int? usbDeviceAddress = null)
		{
			// The first clause is implied by the second, so only EthernetViaHub with a null or
			// empty ipAddress throws; for example, Serial with a null address passes, and
			// EthernetViaHub with "" throws ArgumentNullException.
			if (communicationType != CommunicationType.Serial && communicationType == CommunicationType.EthernetViaHub && string.IsNullOrEmpty(ipAddress))
			{
				throw new System.ArgumentNullException(nameof(ipAddress));
			}
			try
			{
				// All arguments pass through unchanged; for types other than EthernetViaHub,
				// ipAddress may be null here.
				transportLayer4.Initialize(communicationType, portNumber, baudRate, timeout, ipAddress, usbDeviceAddress);
			}
			catch (Exception)
			{
				throw;
			}
		}

		///inheritdoc/>
		public Tuple<string, int>[] GetUSBDeviceList()
		{
			return transportLayer4.GetUSBDeviceList();
		}

		///inheritdoc/>
		public bool OpenConnection()
		{
			// If transportLayer4 were null, reading .Value on the null bool? would throw
			// InvalidOperationException.
			return (transportLayer4?.OpenConnection()).Value;
		}
		#endregion

		#region Main Business Methods of application layer
		///inheritdoc/>
		public bool Connected {
			// Connected reflects only the transport layer's state.
			get { return (transportLayer4?.Connected).Value; }
			// The setter discards the assigned value.
			set { }
		}

		/// <summary>
		/// Sends one frame and returns the raw reply. An InvalidAcknowledgementException waits 1 s
		/// and a DeviceDriverException waits 7 s before the next attempt; both use up one of
		/// Constants.Retries (5) attempts. Five driver failures in a row therefore block the
		/// calling thread for about 35 s before the last stored exception is thrown.
		/// DeviceDisconnectedException and any other exception propagate at once without a retry.
		/// The sleeps run outside the lock, so other threads can exchange frames between attempts.
		/// </summary>
		private byte[] CommunicateWithTransportLayer(byte[] serviceData,bool isDelayRequired=false)
		{
			// The count is shared by both retryable failure kinds; for example, two
			// acknowledgement failures followed by three driver failures also exhaust it.
			int retryCount = Constants.Retries;
			byte[] response = default;
			Exception exception = null;
            try
            {
				do
				{
					try
					{
						// Only the exchange itself is locked; waiting and retry bookkeeping happen
						// outside.
						lock (lockObject)
						{
							response = transportLayer4.CommunicateWithLayer2(serviceData, isDelayRequired);
						}
						// A success leaves retryCount above zero, so the failure check after the
						// loop is skipped.
						retryCount = Constants.Retries;
						break;
					}
					catch (InvalidAcknowledgementException)
					{
						// A new exception is stored, so the one thrown after the retries does not
						// carry the transport layer's original instance.
						exception = new InvalidAcknowledgementException();
						System.Threading.Thread.Sleep(1000);
						retryCount--;
					}
					catch (DeviceDisconnectedException)
					{
						throw;
					}
					catch (DeviceDriverException ex)
					{
						exception = ex;
						// Driver failures wait seven times longer than acknowledgement failures
						// before the next attempt.
						System.Threading.Thread.Sleep(7000);
						retryCount--;
					}
					catch (Exception)
					{
						throw;
					}
				}
				while (retryCount > 0);
				// Reached with retryCount at 0 only after five failed attempts; the last stored
				// failure is thrown.
				if (retryCount <= 0)
				{
					throw exception == null ? new Exception("") : exception;
				}
                
                return response;
            }
            catch (Exception)
			{
                throw;
            }
        }

		/// <summary>
		/// This Asynchronous method call internally calls CommunicateWithTransportLayer
		/// </summary>
		private Task<byte[]> CommunicateWithTrasportLayerAsync(byte[] serviceData,bool isDelayRequired=false)
		{
			// Exceptions raised inside the task are stored in it and surface when it is awaited;
			// these outer catches see only failures to start the task.
			try
			{
				// Running on a pool thread keeps the lock wait and the retry sleeps off the
				// caller's thread.
				return Task.Run(() =>
				{
					try
					{
						return CommunicateWithTransportLayer(serviceData, isDelayRequired);
					}
					catch (DeviceDisconnectedException)
					{
						throw;
					}
					catch (Exception)
					{
						throw;
					}
				});
			}
			catch (InvalidAcknowledgementException)
			{
				throw;
			}
			catch (DeviceDisconnectedException)
			{
				throw;
			}
			catch (Exception)
			{
				throw;
			}
		}

		///inheritdoc/>
		public async Task<byte[]> RequestHeaderInfoService()
		{
			try
			{
				// A single-byte frame; the reply comes back unparsed, as with the other one-byte
				// services below.
				byte[] serviceData = { 0x10 };
				return await CommunicateWithTrasportLayerAsync(serviceData);
			}
			catch (Exception)
			{
				throw;
			}
		}

		///inheritdoc/>
		public async Task<byte[]> ConnectService()
		{
			try
			{
				byte[] serviceData = { 0x11 };
				return await CommunicateWithTrasportLayerAsync(serviceData);
			}
			catch (Exception)
			{
				throw;
			}
		}

		///inheritdoc/>
		public async Task<byte[]> DisconnectService()
		{
			try
			{
				byte[] serviceData = { 0x12 };
				// CloseConnection runs only after a reply arrives; if the exchange throws, the
				// connection is left open.
				var response = await CommunicateWithTrasportLayerAsync(serviceData);
				// The response is returned even though the link is now closed.
				this.CloseConnection();
				return response;
			}
			catch (Exception)
			{
				throw;
			}
		}

		///inheritdoc/>
		public async Task<byte[]> ResetHeaderService()
		{
			try
			{
				byte[] serviceData = { 0x13 };
				return await CommunicateWithTrasportLayerAsync(serviceData);
			}
			catch (Exception)
			{
				throw;
			}
		}

		///inheritdoc/>
		public async Task<byte[]> ScanIOModulesService()
		{
			try
			{
				byte[] serviceData = { 0x14 };
				return await CommunicateWithTrasportLayerAsync(serviceData);
			}
			catch (Exception)
			{
				throw;
			}
		}

		///inheritdoc/>
		public async Task<byte[]> StartConfigurationDataDownloadService()
		{
			try
			{
				byte[] serviceData = { 0x20 };
				return await CommunicateWithTrasportLayerAsync(serviceData);
			}
			catch (Exception)
			{
				throw;
			}
		}

		///inheritdoc/>
		public async Task<byte[]> VerifyConfigurationDataService()
		{
			try
			{
				byte[] serviceData = { 0x22 };
				return await CommunicateWithTrasportLayerAsync(serviceData);
			}
			catch (Exception)
			{
				throw;
			}
		}

		///inheritdoc/>
		public async Task<byte[]> UploadConfigurationDataService()
		{
			try
			{
				byte[] serviceData = { 0x24 };
				return await CommunicateWithTrasportLayerAsync(serviceData);
			}
			catch (Exception)
			{
				throw;
			}
		}

		///inheritdoc/>
		public async Task<byte[]> ReadHeaderSlotPosition()
		{
			try
			{
				byte[] serviceData = { 0x15 };
				return await CommunicateWithTrasportLayerAsync(serviceData);
			}
			catch (Exception)
			{
				throw;
			}
		}

		///inheritdoc/>
		public async Task<byte[]> SwitchHeaderStatus()
		{
			try
			{
				byte[] serviceData = { 0xF0 };
				return await CommunicateWithTrasportLayerAsync(serviceData);
			}
			catch (Exception)
			{
				throw;
			}
		}

		///inheritdoc/>
		public byte[] WriteMemoryService(MemoryType memoryType, int offset, short length, byte[] serviceData)
		{
			// Frame layout: [49][memoryType][offset, 4 bytes][length, 2 bytes][data]. For example,
			// offset 256 and length 16 give bytes 31 xx 00 01 00 00 10 00 followed by the data.
			// The length is sent as given and is not compared with serviceData.Length. This call
			// is synchronous and blocks through the retry path.
			List<byte> list = new List<byte>();
			try
			{
				list.Add(49);
				list.Add((byte)memoryType);
				byte[] offsetBytes = BitConverter.GetBytes(offset);
				byte[] lengthBytes = BitConverter.GetBytes(length);
				// The reversal on big-endian hosts keeps both fields little-endian on the wire.
				if (!BitConverter.IsLittleEndian)
				{
					Array.Reverse(offsetBytes);
					Array.Reverse(lengthBytes);
				}

				list.AddRange(offsetBytes);
				list.AddRange(lengthBytes);
				// A null serviceData makes AddRange throw ArgumentNullException before anything is
				// sent.
				list.AddRange(serviceData);
				return CommunicateWithTransportLayer(list.ToArray());
			}
			catch (Exception) { throw; }
		}

		///inheritdoc/>
		public async Task<byte[]> WriteParametersService(int numberOfParams, byte[] serviceData)
		{
			try
			{
				List<byte> list = new List<byte>();
				list.Add(64);

				// Convert.ToByte throws OverflowException for counts outside 0–255; for example,
				// 300 fails before any frame is sent.
				list.Add(Convert.ToByte(numberOfParams));
				list.AddRange(serviceData);
				return await CommunicateWithTrasportLayerAsync(list.ToArray());
			}
			catch (Exception)
			{
				throw;
			}
		}

		///inheritdoc/>
		public async Task<byte[]> GetParameterWriteStatusService(int numberOfParams, byte[] serviceData)
		{
			try
			{
				List<byte> list = new List<byte>();
				list.Add(65);

				list.Add(Convert.ToByte(numberOfParams));
				list.AddRange(serviceData);
				return await CommunicateWithTrasportLayerAsync(list.ToArray());
			}
			catch (Exception)
			{
				throw;
			}
		}

		///inheritdoc/>
		public async Task<byte[]> ClearOnlineWriteParameterListService(int numberOfParams, byte[] serviceData)
		{
			try
			{
				List<byte> list = new List<byte>();
				list.Add(66);

				list.Add(Convert.ToByte(numberOfParams));
				// With a count of zero the data is left out, so serviceData may be null and the
				// frame is just [66][0].
				if (numberOfParams != 0)
				{
					list.AddRange(serviceData);
				}
				return await CommunicateWithTrasportLayerAsync(list.ToArray());
			}
			catch (Exception)
			{
				throw;
			}
		}

		///inheritdoc/>
		public async Task<byte[]> GetOnlineWriteParameterListService()
		{
			try
			{
				byte[] serviceData = { 0x43 };
				return await CommunicateWithTrasportLayerAsync(serviceData);
			}
			catch (Exception)
			{
				throw;
			}
		}

		///inheritdoc/>
		public async Task<byte[]> EnableDisableOutputTestService(bool enable)
		{
			try
			{
				byte[] serviceData = new byte[2];
				serviceData[0] = 0x50;
				// Convert.ToByte(bool) yields 1 for true and 0 for false.
				serviceData[1] = Convert.ToByte(enable);
				return await CommunicateWithTrasportLayerAsync(serviceData);
			}
			catch (Exception)
			{
				throw;
			}
		}

		///inheritdoc/>
		public async Task<byte[]> WriteForcedOutputListService(int numberOfParams, byte[] serviceData)
		{
			try
			{
				List<byte> list = new List<byte>();
				list.Add(81);
				list.Add(Convert.ToByte(numberOfParams));
				list.AddRange(serviceData);
				return await CommunicateWithTrasportLayerAsync(list.ToArray());
			}
			catch (Exception)
			{
				throw;
			}
		}

		///inheritdoc/>
		public async Task<byte[]> ClearForcedOutputListService(int numberOfParams, byte[] serviceData)
		{
			try
			{
				List<byte> list = new List<byte>();
				list.Add(82);
				list.Add(Convert.ToByte(numberOfParams));
				if (numberOfParams != 0)
				{
					list.AddRange(serviceData);
				}
				return await CommunicateWithTrasportLayerAsync(list.ToArray());
			}
			catch (Exception)
			{
				throw;
			}
		}

		///inheritdoc/>
		public async Task<byte[]> GetForcedOutputListService()
		{
			try
			{
				byte[] serviceData = { 0x53 };
				return await CommunicateWithTrasportLayerAsync(serviceData);
			}
			catch (Exception)
			{
				throw;
			}
		}

		///inheritdoc/>
		public async Task<byte[]> RegisterSDORequestService(SDOOperation operation, short slotNumber, short index, short subIndex, short length, byte[] serviceData)
		{
			try
			{
				List<byte> list = new List<byte>();
				// Frame layout: [96][operation][slot, 1 byte][index, 2 bytes LE][subIndex, 1
				// byte][length, 2 bytes LE][data]. For example, index 0x1018, subIndex 2 and
				// length 4 give ... 18 10 02 04 00.
				list.Add(96);
				// Convert.ToByte throws OverflowException for a slot or subIndex outside 0–255,
				// such as -1.
				byte slotNumberByte = Convert.ToByte(slotNumber);
				byte[] indexBytes = BitConverter.GetBytes(index);
				byte subIndexByte = Convert.ToByte(subIndex);
				byte[] lengthBytes = BitConverter.GetBytes(length);
				if (!BitConverter.IsLittleEndian)
				{
					Array.Reverse(indexBytes);
					Array.Reverse(lengthBytes);
				}
				list.Add((byte)operation);
				list.Add(slotNumberByte);
				list.AddRange(indexBytes);
				list.Add(subIndexByte);
				list.AddRange(lengthBytes);
				list.AddRange(serviceData);
				return await CommunicateWithTrasportLayerAsync(list.ToArray());
			}
			catch (Exception)
			{
				throw;
			}
		}

		///inheritdoc/>
		public async Task<byte[]> ReadSDORequestResultService()
		{
			try
			{
				byte[] serviceData = { 0x61 };
				return await CommunicateWithTrasportLayerAsync(serviceData);
			}
			catch (Exception)
			{
				throw;
			}
		}

		///inheritdoc/>
		public async Task<byte[]> RegisterSDORequestService(SDOOperation operation, byte[] serviceData)
		{
			try
			{
				List<byte> list = new List<byte>();
				// Same service code as the overload above, but the caller supplies everything
				// after the operation byte already encoded.
				list.Add(96);
				list.Add((byte)operation);
				list.AddRange(serviceData);
				return await CommunicateWithTrasportLayerAsync(list.ToArray());
			}
			catch (Exception)
			{
				throw;
			}
		}

		///inheritdoc/>
		public async Task<byte[]> ReadSDORequestResultService(byte[] serviceData, bool isDelayRequired=false)
		{
			try
			{
				List<byte> list = new List<byte>();
				// Code 97 (0x61) is the same one the parameterless overload sends; this overload
				// appends a payload and passes isDelayRequired to the transport layer.
				list.Add(97);
				list.AddRange(serviceData);
				return await CommunicateWithTrasportLayerAsync(list.ToArray(), isDelayRequired);
			}
			catch (Exception)
			{
				throw;
			}
		}

		///inheritdoc/>
		public async Task<byte[]> CustomService(byte serviceCode, byte[] serviceData)
		{
			try
			{
				List<byte> list = new List<byte>();
				// Any service code can be sent; serviceData must not be null, or AddRange throws.
				list.Add(serviceCode);
				list.AddRange(serviceData);
				return await CommunicateWithTrasportLayerAsync(list.ToArray());
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Ceiling division by 2048: 1 → 1, 2048 → 1, 2049 → 2, 4096 → 2, 5000 → 3.
		/// </summary>
		private int CalculateNumberOfBlocks(int totalByteCount)
		{
			// Zero or negative totals throw, so callers that compute a block count reject empty
			// input before sending anything.
			if (totalByteCount <= 0) throw new ArgumentException("Total bytes cannot be zero.");
			int blocks = 0;
			if (totalByteCount <= 2048)
			{
				blocks = 1;
			}
			else if (totalByteCount % (2048) == 0)
			{
				blocks = totalByteCount / (2048);
			}
			else
			{
				blocks = (totalByteCount / (2048)) + 1;
			}
			return blocks;
		}
		/// <summary>
		/// Sends each block framed with code 33 and stops at the first reply whose two-byte status
		/// is non-zero. It returns that status, or {0,0} if every block was accepted. A null array
		/// throws NullReferenceException at .Length, and an empty one throws ArgumentException from
		/// CalculateNumberOfBlocks.
		/// </summary>
		public async Task<byte[]> DownloadConfigurationDataServiceAsync(byte[] serviceData)
		{
			try
			{
				// The result is not used by the loop, but the call still rejects empty input.
				int blockCount = CalculateNumberOfBlocks(serviceData.Length);

				byte[] errorCode = new byte[2];

				// For 5000 bytes the offsets are 0, 2048 and 4096, giving blocks of 2048, 2048 and
				// 904 bytes.
				for (int offset = 0; offset < serviceData.Length; offset += 2048)
				{
					var serviceDataBlock = serviceData.Skip(offset).Take(2048).ToArray();
					List<byte> list = new List<byte>();
					list.Add(33);
					list.AddRange(serviceDataBlock);
					var response = await CommunicateWithTrasportLayerAsync(list.ToArray());
					if (response == null)
					{
						throw new Exception("Data Not received.");
					}
					// A reply shorter than two bytes makes Array.Copy throw ArgumentException.
					Array.Copy(response, errorCode, 2);
					// On a non-zero status the remaining blocks are not sent, and errorCode keeps
					// that status.
					if (errorCode[0] != 0 || errorCode[1] != 0) break;
				}

				return errorCode;
			}
			catch (Exception)
			{
				throw;
			}
		}
		/// <summary>
		/// Splits the data into Constants.Block_Size (128) chunks; for example, 300 bytes become
		/// 128, 128 and 44. Empty input throws through CalculateNumberOfBlocks.
		/// </summary>
		private List<byte[]> GetServiceDataBlocks(byte[] serviceData)
		{
			int blocksCount = CalculateNumberOfBlocks(serviceData.Length);
			List<byte[]> byteArray = new List<byte[]>();
			try
			{
				// The short counter holds offsets only up to 32767.
				for (short i = 0; i < serviceData.Length; i += Constants.Block_Size)
				{
					var serData = serviceData.Skip(i).Take(Constants.Block_Size).ToArray();
					byteArray.Add(serData);
				}
			}
			catch (OverflowException)
			{
				throw;
			}
			catch (ArgumentNullException)
			{
				throw;
			}
			return byteArray;
		}

		///inheritdoc/>
		public async Task<byte[]> StartUploadConfigurationDataServiceAsync()
		{
			try
			{
				byte[] serviceData = { 0x23 };
				return await CommunicateWithTrasportLayerAsync(serviceData);
			}
			catch (Exception)
			{
				throw;
			}
		}

		///inheritdoc/>
		public async Task<byte[]> UploadConfigurationForVerification(int fileSize)
		{
			try
			{
				// One 0x24 request is sent per expected 2048-byte block; for example, a fileSize
				// of 5000 gives 3 requests.
				int totalBlockCount = CalculateNumberOfBlocks(fileSize);
				List<byte> totalResponse = new List<byte>();
				for (int count = 0; count < totalBlockCount; count++)
				{
					// Every request is identical and carries no offset, so which block the device
					// sends is decided on its side.
					byte[] serviceData = { 0x24 };
					var response = await CommunicateWithTrasportLayerAsync(serviceData);
					if (response == null || response.Length < 2) throw new Exception("Data Not received.");
					// Each reply starts with a two-byte status; {0,0} means it carries data.
					if (response[0] == 0 && response[1] == 0)
					{
						// The first reply keeps its status prefix and later ones drop it, so the
						// result is [status][all data]; for example, three replies give 2 bytes
						// plus the three payloads.
						if (count == 0)
							totalResponse.AddRange(response);
						else
							totalResponse.AddRange(response.Skip(2));
					}
					else
					{
						// On a failure status, everything collected is discarded and only the two
						// status bytes are returned.
						totalResponse.Clear();
						totalResponse.AddRange(response.Take(2));
						break;
					}
				}
				return totalResponse.ToArray();
			}
			catch (Exception)
			{
				throw;
			}
		}


		///inheritdoc/>
		public async Task<byte[]> UploadConfigurationDataServiceAsync(int fileSize, Action<int, int> byteReceivedCallBack, System.Threading.CancellationToken cancellationToken)
		{
			try
			{
				// A fileSize of 0 or less throws here, before the percentage division could divide
				// by zero.
				int totalBlockCount = CalculateNumberOfBlocks(fileSize);

				List<byte> totalResponse = new List<byte>();
				for (int count = 0; count < totalBlockCount; count++)
				{
					// Cancellation ends the loop quietly and returns what has been collected so
					// far; no exception is raised.
					if (cancellationToken.IsCancellationRequested)
					{
						break;
					}
					byte[] serviceData = { 0x24 };
					var response = await CommunicateWithTrasportLayerAsync(serviceData);
					if (response == null || response.Length < 2) throw new Exception("Data Not received.");
					if (response[0] == 0 && response[1] == 0)
					{
						// Only up to 2048 payload bytes are counted toward progress, while the
						// whole remainder of the reply is appended to the result.
						var block = response.Skip(2).Take(2048).ToArray();
						sentBytes = sentBytes + block.Length;
						// For example, with fileSize 5000 the first block of 2048 gives 40.96,
						// reported as (2048, 40).
						progress = ((decimal)sentBytes / fileSize) * 100;
						byteReceivedCallBack?.Invoke(sentBytes, (int)progress);
						if (count == 0)
							totalResponse.AddRange(response);
						else
							totalResponse.AddRange(response.Skip(2));
					}
					else
					{
						totalResponse.Clear();
						totalResponse.AddRange(response.Take(2));
						break;
					}
				}
				return totalResponse.ToArray();
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				// The reset runs on success, cancellation and exception alike.
				sentBytes = 0;
				progress = 0;
			}
		}


		///inheritdoc/>
		public byte[] DownloadConfigurationDataService(byte[] serviceData, Action<int, int> byteSentCallback, System.Threading.CancellationToken cancellationToken)
		{
			// Same block loop as the async overload, but each block is exchanged on the calling
			// thread and a single failure propagates at once.
			if (serviceData == null) throw new ArgumentNullException(nameof(serviceData));
			try
			{
				int blockCount = CalculateNumberOfBlocks(serviceData.Length);

				byte[] errorCode = new byte[2];

				// Cancellation is checked before each block, so a block already sent is finished
				// first; the returned status is then that of the last block sent.
				for (int offset = 0; offset < serviceData.Length; offset += 2048)
				{
					if (cancellationToken.IsCancellationRequested)
					{
						break;
					}
					var serviceDataBlock = serviceData.Skip(offset).Take(2048).ToArray();
					List<byte> list = new List<byte>();
					list.Add(33);
					list.AddRange(serviceDataBlock);
					// This path calls the transport layer directly under the lock, without the
					// retry loop.
					byte[] response;
					// The lock is taken per block, so other threads' requests can run between
					// blocks of this transfer.
					lock (lockObject)
					{
						response = transportLayer4.CommunicateWithLayer2(list.ToArray());
					}
					if (response == null)
					{
						throw new Exception("Data Not received.");
					}
					// The block is counted before its status is checked, so a rejected block still
					// appears in the progress total.
					sentBytes = sentBytes + serviceDataBlock.Length;
					progress = ((decimal)sentBytes / serviceData.Length) * 100;
					byteSentCallback?.Invoke(sentBytes, (int)progress);
					// The loop keeps going only while both status bytes are zero.
					Array.Copy(response, errorCode, 2);
					if (errorCode[0] != 0 || errorCode[1] != 0) break;
				}

				return errorCode;
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				sentBytes = 0;
				progress = 0;
			}
		}

		///inheritdoc/>
		public async Task<byte[]> DownloadConfigurationDataServiceAsync(byte[] serviceData, Action<int, int> byteSentCallback, System.Threading.CancellationToken cancellationToken)
		{
			try
			{
				// This overload has no explicit null check, so a null array fails here with
				// NullReferenceException.
				int blockCount = CalculateNumberOfBlocks(serviceData.Length);

				byte[] errorCode = new byte[2];

				for (int offset = 0; offset < serviceData.Length; offset += 2048)
				{
					if (cancellationToken.IsCancellationRequested)
					{
						break;
					}
					var serviceDataBlock = serviceData.Skip(offset).Take(2048).ToArray();
					List<byte> list = new List<byte>();
					list.Add(33);
					list.AddRange(serviceDataBlock);
					// Unlike the synchronous overload, each block goes through the retrying path.
					var response = await CommunicateWithTrasportLayerAsync(list.ToArray());
					if (response == null)
					{
						throw new Exception("Data Not received.");
					}
					sentBytes = sentBytes + serviceDataBlock.Length;
					// For 5000 bytes the callbacks report (2048, 40), (4096, 81) and (5000, 100),
					// since the int cast truncates.
					progress = ((decimal)sentBytes / serviceData.Length) * 100;
					byteSentCallback?.Invoke(sentBytes, (int)progress);
					Array.Copy(response, errorCode, 2);
					if (errorCode[0] != 0 || errorCode[1] != 0) break;
				}

				return errorCode;
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				sentBytes = 0;
				progress = 0;
			}
		}

		///inheritdoc/>
		public async Task<byte[]> ReadCalibrationSettingsServiceAsync(byte slotNumber = 0)
        {
            // Without a try/catch here, exceptions still propagate the same way as in the wrapped
            // methods.
            var serviceData = new byte[] { 0x70, slotNumber };
            return await CommunicateWithTrasportLayerAsync(serviceData);

		}

		///inheritdoc/>
		public async Task<byte[]> SwitchOrExitCalibrationModeServiceAsync(byte calibrationMode, byte slotNumber = 0)
		{
			try
			{
				// The slot byte comes before the mode byte, although the parameters are declared
				// in the opposite order.
				byte[] serviceData = { 0x71, slotNumber, calibrationMode};
				return await CommunicateWithTrasportLayerAsync(serviceData);
			}
			catch (Exception)
			{
				throw;
			}
		}

		///inheritdoc/>
		public async Task<byte[]> SetCalibrationMethodAsync(byte slotNumber = 0, byte calibrationmethod = 0x01)
		{
			try
			{
				byte[] serviceData = { 0x72, slotNumber, calibrationmethod };
				return await CommunicateWithTrasportLayerAsync(serviceData);
			}
			catch (Exception)
			{
				throw;
			}
		}

		///inheritdoc/>
		public async Task<byte[]> RecordCalibrationPointServiceAsync(UInt32 calibrateWeight, byte slotNumber = 0, byte calibrationPoint = 1)
		{
			try
			{
				// The 7 bytes are the code, slot and point, followed by a 4-byte weight.
				var serviceData = new byte[7];
				serviceData[0] = 0x73;
				serviceData[1] = slotNumber;
				serviceData[2] = calibrationPoint;
				// BitConverter uses the host byte order here; unlike the memory services, there is
				// no endianness swap.
				BitConverter.GetBytes(calibrateWeight).CopyTo(serviceData, 3);
				return await CommunicateWithTrasportLayerAsync(serviceData);
			}
			catch (Exception)
			{
				throw;
			}
		}

		///inheritdoc/>
		public async Task<byte[]> SaveCalibrationServiceAsync(
		   byte slotNumber = 0,
		   byte calibrationtype = 0x01,
		   //calibration point 1
		   UInt32 zeroPointWeight = 0, int zeroPointRawCount = 0,
		   //calibration point 2
		   UInt32 span1PointWeight = 0, int span1PointRawCount = 0,
		   //calibration point 3
		   UInt32 span2PointWeight = 0, int span2PointRawCount = 0)
		{
			try
			{
				// 27 = 3 header bytes + 3 points × (4-byte weight + 4-byte raw count), placed at
				// offsets 3, 7, 11, 15, 19 and 23.
				var serviceData = new byte[27];
				serviceData[0] = 0x74;
				serviceData[1] = slotNumber;
				serviceData[2] = calibrationtype;
				// Weights are unsigned and raw counts are signed, and all are written in host byte
				// order.
				BitConverter.GetBytes(zeroPointWeight).CopyTo(serviceData, 3); BitConverter.GetBytes(zeroPointRawCount).CopyTo(serviceData, 7);
				BitConverter.GetBytes(span1PointWeight).CopyTo(serviceData, 11); BitConverter.GetBytes(span1PointRawCount).CopyTo(serviceData, 15);
				BitConverter.GetBytes(span2PointWeight).CopyTo(serviceData, 19); BitConverter.GetBytes(span2PointRawCount).CopyTo(serviceData, 23);
				return await CommunicateWithTrasportLayerAsync(serviceData);
			}
			catch (Exception)
			{
				throw;
			}
		}

		///inheritdoc/>
		public async Task<byte[]> ReadCalibrationDataServiceAsync(byte slotNumber,byte calibrationType)
		{
			try
			{
				// Only the first three bytes are set; the last four are sent as zero.
				byte[] serviceData = new byte[7];
				serviceData[0] = 0x75;
				serviceData[1] = slotNumber;
				serviceData[2] = calibrationType;
				return await CommunicateWithTrasportLayerAsync(serviceData);
			}
			catch (Exception)
			{
				throw;
			}
		}

		///inheritdoc/>
		public async Task<byte[]> ReadMemoryServiceAsync(MemoryType memoryType, int offset, short length)
		{
			// Frame layout: [48][memoryType][offset, 4 bytes LE][length, 2 bytes LE], with no
			// data.
			List<byte> list = new List<byte>();
			list.Add(48);
			list.Add((byte)memoryType);
			byte[] offsetBytes = BitConverter.GetBytes(offset);
			byte[] lengthBytes = BitConverter.GetBytes(length);
			if (!BitConverter.IsLittleEndian)
			{
				Array.Reverse(offsetBytes);
				Array.Reverse(lengthBytes);
			}
			list.AddRange(offsetBytes);
			list.AddRange(lengthBytes);
			try
			{
				return await CommunicateWithTrasportLayerAsync(list.ToArray());
			}
			catch (Exception)
			{
				throw;
			}
		}

		///inheritdoc/>
		public byte[] ReadMemoryService(MemoryType memoryType, int offset, int length)
		{
			List<byte> list = new List<byte>();
			list.Add(48);
			list.Add((byte)memoryType);
			byte[] offsetBytes = BitConverter.GetBytes(offset);
			// The two-byte field holds only the low 16 bits of length; in an unchecked context,
			// for example, 40000 becomes -25536.
			byte[] lengthBytes = BitConverter.GetBytes((short)length);
			if (!BitConverter.IsLittleEndian)
			{
				Array.Reverse(offsetBytes);
				Array.Reverse(lengthBytes);
			}
			list.AddRange(offsetBytes);
			list.AddRange(lengthBytes);
			try
			{
				return CommunicateWithTransportLayer(list.ToArray());
			}
			catch (Exception)
			{
				throw;
			}
		}

		///inheritdoc/>
		public async Task<byte[]> RequestConfigurationInfoServiceAsync(int fieldbusIdentifier)
		{
			try
			{
				List<byte> list = new List<byte>();
				list.Add(0xF1);

				// The identifier is cut to 16 bits and written in host byte order, giving a 3-byte
				// frame.
				list.AddRange(BitConverter.GetBytes((Int16)fieldbusIdentifier));
				return await CommunicateWithTrasportLayerAsync(list.ToArray());
			}
			catch (Exception)
			{
				throw;
			}
		}

        #endregion

        #region Dispose methods

        /// <summary>
        /// Disposes the transport layer once, then suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The Disposed check makes every call after the first do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (Disposed)
                return;

            // The transport layer's own Disposed flag is checked so it is not disposed a second
            // time.
            if (disposing && !transportLayer4.Disposed)
            {
                transportLayer4.Dispose();
            }
            Disposed = true;
        }
        #endregion
    }
}
