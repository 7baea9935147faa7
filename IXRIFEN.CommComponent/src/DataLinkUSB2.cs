/*
 * Sends requests to a USB device and reads its replies through LibUsbDotNet bulk endpoints. The
 * constructor reads the product and vendor IDs from app settings and subscribes to device arrival
 * and removal notices. When the configured device arrives, its handle, interface and endpoints are
 * opened; when it is removed, the connection is closed and PortClosed is raised. WritePortData
 * writes one request and then calls ReadPortData for one reply. Both retry once after
 * TryReconnectDevice, which calls OpenConnection repeatedly. A static lock object serialises
 * opening, closing and transfers across all instances.
 */
using System;
using System.Configuration;
using System.Linq;
using LibUsbDotNet;
using LibUsbDotNet.DeviceNotify;
using LibUsbDotNet.Main;

namespace IXRIFEN.CommComponent
{
    /// <summary>
    /// The DataLinkUSB class is used to communitate with device via USB interface.
    /// </summary>
    public class DataLinkUSB2 : IDataLinkLayer2
    {
        /// <summary>
        /// The obj driver
        /// </summary>
        private UsbDevice usbDevice;

        /// <summary>
        /// The USB device Notifier Object
        /// </summary>
        private IDeviceNotifier usbDeviceNotifier = null;

        /// <summary>
        /// The object to read from USB device
        /// </summary>
        private UsbEndpointReader reader;

        /// <summary>
        /// The object to write to the USB device
        /// </summary>
        private UsbEndpointWriter writer;

        /// <summary>
        /// The read end point Identifier
        /// </summary>
        private byte readEndPointId;

        /// <summary>
        /// The write end point Identifier
        /// </summary>
        private byte writeEndPointId;

        /// <summary>
        /// The product ID
        /// </summary>
        private short productId;

        /// <summary>
        /// The vendor ID
        /// </summary>
        private short vendorId;

        /// <summary>
        /// The usb Configuration Interface Reference
        /// </summary>
        private IUsbDevice wholeUsbDevice;

        /// <summary>
        /// The usb device finder
        /// </summary>
        private UsbDeviceFinder usbDeviceFinder;

        /// <summary>
        /// The timeout
        /// </summary>
        private int timeout = 10000;

        /// <summary>
        /// The log driver error debug messages
        /// </summary>
        private bool logDriverErrorDebugMessages;

        /// <summary>
        /// The layer2 USB buffer size
        /// </summary>
        private int layer2USBBufferSize = 192;

        /// <summary>
        /// The lock object
        /// </summary>
        private static object lockObject = new object();

        /// <summary>
        /// Each instance opens its own notifier and reads its configuration once. A setting that is
        /// not valid hex throws from here.
        /// </summary>
        public DataLinkUSB2()
        {
            this.usbDeviceNotifier = DeviceNotifier.OpenDeviceNotifier();
            this.usbDeviceNotifier.OnDeviceNotify += this.UsbDeviceNotifier_OnDeviceNotify;
            this.ReadConfigurationData();
        }

        private void UsbDeviceNotifier_OnDeviceNotify(object sender, DeviceNotifyEventArgs e)
        {
            switch (e.EventType)
            {
                case EventType.DeviceArrival:
                    // Arrival notices are ignored while a connection is active.
                    if (this.Connected)
                    {
                        break;
                    }

                    try
                    {
                        // Any existing handle is torn down before the device check below, so the
                        // arrival of some other device also drops an unconnected handle.
                        if (this.usbDevice != null)
                        {
                            this.writer.Dispose();
                            this.wholeUsbDevice?.ReleaseInterface(0);
                            this.wholeUsbDevice?.Close();
                            this.usbDevice.Close();

                            UsbDevice.Exit();
                        }

                        if (this.usbDeviceFinder == null)
                        {
                            // Built once from the configured IDs; the cast to ushort restores IDs
                            // above 7FFF that were stored negative.
                            this.usbDeviceFinder = new UsbDeviceFinder((ushort)this.vendorId, (ushort)this.productId);
                        }

                        // Only the configured VID and PID are opened; a null device makes this
                        // comparison false.
                        if (e.Device?.IdVendor == this.usbDeviceFinder?.Vid && e.Device.IdProduct == this.usbDeviceFinder?.Pid)
                        {
                            this.usbDevice = UsbDevice.OpenUsbDevice(this.usbDeviceFinder);

                            // Unlike OpenConnection, a failed open here returns with Connected
                            // false instead of throwing.
                            if (this.usbDevice == null)
                            {
                                this.Connected = false;
                                return;
                            }

                            this.wholeUsbDevice = this.usbDevice as IUsbDevice;

                            if (this.wholeUsbDevice != null)
                            {
                                // This is a "whole" USB device. Before it can be used, the desired configuration and interface must be selected.
                                // Select config #1
                                this.wholeUsbDevice.SetConfiguration(1);

                                // Claim interface #0.
                                this.wholeUsbDevice.ClaimInterface(0);
                            }

                            // The endpoints are fixed here: data goes out on endpoint 0x02 and
                            // replies come back on 0x01.
                            this.writer = this.usbDevice.OpenEndpointWriter(WriteEndpointID.Ep02);
                            this.reader = this.usbDevice.OpenEndpointReader(ReadEndpointID.Ep01);

                            if (this.writer == null || this.writer.IsDisposed || this.reader == null || this.reader.IsDisposed)
                            {
                                this.Connected = false;
                                return;
                            }

                            this.Connected = true;
                        }
                    }
                    catch (Exception)
                    {
                        throw;
                    }

                    break;
                case EventType.DeviceRemoveComplete:

                    // Removal of any other device, or a notice without device details, leaves the
                    // connection as it is.
                    if (e.Device == null || e.Device.IdVendor != this.usbDeviceFinder?.Vid || e.Device.IdProduct != this.usbDeviceFinder?.Pid)
                    {
                        return;
                    }

                    // The connection is closed before subscribers are told, so a handler that
                    // reconnects starts from a closed state.
                    this.CloseConnection();
                    this.RaiseDisconnectionEvent();

                    break;
                default:
                    break;
            }
        }

        public event EventHandler PortClosed;

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="DataLinkUSB2"/> is connected.
        /// </summary>
        /// <value>
        /// <c>true</c> if connected; otherwise, <c>false</c>.
        /// </value>
        public bool Connected { get; set; }

        public void CloseConnection()
        {
            // Does nothing when not connected, so repeated calls are harmless.
            if (this.Connected)
            {
                try
                {
                    // The lock object is static, so closing excludes transfers and opens on every
                    // instance.
                    lock (lockObject)
                    {
                        if (this.usbDevice != null)
                        {
                            if (this.usbDevice.IsOpen)
                            {
                                // Interface 0 was claimed only for whole devices, so only those
                                // release it.
                                if (this.usbDevice is IUsbDevice dev)
                                {
                                    dev.ReleaseInterface(0);
                                }

                                this.usbDevice.Close();
                            }

                            // Connected is cleared before the endpoints are disposed, so the next
                            // OpenConnection rebuilds everything.
                            this.Connected = false;
                            this.writer?.Dispose();
                            this.reader.Dispose();
                            // Releases the library-wide USB state; OpenConnection opens the device
                            // again afterwards.
                            UsbDevice.Exit();
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Gets the COM ports either used as a physical or virtual.
        /// </summary>
        /// <returns>
        /// Array of available USB port objects.
        /// </returns>
        public string[] GetCOMPorts() => throw new NotImplementedException();

        public Tuple<string, int>[] GetUSBDeviceList()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Nothing to set here; device IDs and buffer size come from app settings in the
        /// constructor.
        /// </summary>
        public void Initialize(CommunicationType communicationType = CommunicationType.Serial, int portNumber = 52034, int baudRate = 9600, int timeout = 100, string ipAddress = null, int? usbDeviceAddress = null)
        {
        }

        /// <summary>
        /// Logs the out put window.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="source">The source.</param>
        private void LogOutPutWindow(byte[] data, string source)
        {
        }

        /// <summary>
        /// Writes the port data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        /// <exception cref="TimeoutException">Timeout</exception>
        /// <exception cref="ObjectDisposedException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        public byte[] WritePortData(byte[] data, bool isDelayRequired = false)
        {
            // Holds the static lock for the whole write-and-read exchange, so requests from
            // different callers cannot interleave.
            lock (lockObject)
            {
                try
                {
                    using (var timeoutCts = new System.Threading.CancellationTokenSource(this.timeout))
                    {
                        var cancelTocken = timeoutCts.Token;

                        // The token is checked once, before the write; an
                        // OperationCanceledException is turned into a TimeoutException below.
                        if (cancelTocken.IsCancellationRequested)
                        {
                            cancelTocken.ThrowIfCancellationRequested();
                        }

                        // Monitor locks are reentrant, so this inner lock on the same object does
                        // not block the thread that holds the outer one.
                        lock (lockObject)
                        {
                            // A missing or disposed writer triggers a reconnect before the write.
                            if (this.writer == null || this.writer.IsDisposed)
                            {
                                this.TryReconnectDevice();
                            }

                            int bytesWritten;
                            // With no endpoint info, the write is skipped and the method goes
                            // straight to reading.
                            if (this.writer.EndpointInfo != null)
                            {
                                // On a failed write the device is reopened and the write is
                                // retried once; a second failure throws with the driver's last
                                // error text, or with IoTimedOut for a timeout.
                                if (this.writer.Write(data, this.timeout, out bytesWritten) != ErrorCode.None)
                                {
                                    if (this.TryReconnectDevice())
                                    {
                                        var transferResult = this.writer.Write(data, this.timeout, out bytesWritten);

                                        var errText = UsbDevice.LastErrorString;
                                        if (transferResult == ErrorCode.IoTimedOut)
                                        {
                                            errText = ErrorCode.IoTimedOut.ToString();
                                        }

                                        if (transferResult != ErrorCode.None)
                                        {
                                            throw new Exception(errText);
                                        }
                                    }
                                }
                            }
                        }

                        // A 10 ms pause gives the device time to answer; callers can ask for 500
                        // ms more when it needs longer.
                        System.Threading.Thread.Sleep(10);
                        if (isDelayRequired)
                        {
                            System.Threading.Thread.Sleep(500);
                        }

                        return this.ReadPortData(data);
                    }
                }
                catch (OperationCanceledException)
                {
                    throw new TimeoutException("Timeout");
                }
                catch (ObjectDisposedException)
                {
                    throw;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Builds a single-line error message. With no driver text and IoTimedOut it gives
        /// "IoTimedOut Error occured while reading/writing to usb."; otherwise the driver text has
        /// its line breaks replaced and the error number appended.
        /// </summary>
        private string GetProcessedErrorString(ErrorCode errorCode = ErrorCode.None)
        {
            string errorText = UsbDevice.LastErrorString;

            if (string.IsNullOrEmpty(errorText))
            {
                errorText = errorCode.ToString() + " Error occured while reading/writing to usb.";
            }
            else
            {
                errorText = errorText.Replace(Environment.NewLine, "  ") + "Error Number : " + UsbDevice.LastErrorNumber.ToString();
            }

            return errorText;
        }

        /// <summary>
        /// Reads the port data.
        /// </summary>
        /// <returns></returns>
        private byte[] ReadPortData(byte[] data)
        {
            // Stays empty unless a read reaches the copy below.
            var buff = new byte[0];
            // A missing or disposed reader triggers a reconnect before reading.
            if (this.reader == null || this.reader.IsDisposed)
            {
                this.TryReconnectDevice();
            }

            try
            {
                using (var timeoutCts = new System.Threading.CancellationTokenSource(this.timeout))
                {
                    var cancelTocken = timeoutCts.Token;

                    if (cancelTocken.IsCancellationRequested)
                    {
                        cancelTocken.ThrowIfCancellationRequested();
                    }

                    var buffer = new byte[this.layer2USBBufferSize];

                    // Discards anything pending on the read endpoint before the reply is read.
                    this.reader.Flush();

                    int bytesRead;
                    // One bulk read of up to layer2USBBufferSize bytes. On failure the device is
                    // reopened and the read is retried once, and a second failure throws the same
                    // way as the write path.
                    if (this.reader.Read(buffer, timeout, out bytesRead) != ErrorCode.None)
                    {
                        if (this.TryReconnectDevice())
                        {
                            var transferResult = this.reader.Read(buffer, timeout, out bytesRead);

                            var errText = UsbDevice.LastErrorString;
                            if (transferResult == ErrorCode.IoTimedOut)
                            {
                                errText = ErrorCode.IoTimedOut.ToString();
                            }

                            if (transferResult != ErrorCode.None)
                            {
                                throw new Exception(errText);
                            }
                        }
                    }

                    // Keeps only the received bytes; for example, 14 bytes read into the 192-byte
                    // buffer give a 14-byte array.
                    buff = buffer.Skip(0).Take(bytesRead).ToArray();
                }
            }
            catch (Exception)
            {
                throw;
            }

            return buff;
        }

        /// <summary>
        /// Reads the configuration data.
        /// </summary>
        private void ReadConfigurationData()
        {
            try
            {
                // The IDs are parsed as hexadecimal, for example "1A2B" gives 0x1A2B. A missing
                // key gives 0, and a value above 7FFF is stored negative and read back unsigned.
                this.productId = Convert.ToInt16(ConfigurationManager.AppSettings["ProductId"], 16);
                this.vendorId = Convert.ToInt16(ConfigurationManager.AppSettings["VendorId"], 16);
                // Endpoint IDs are parsed as hex and then cut to a byte.
                this.readEndPointId = (byte)Convert.ToInt16(ConfigurationManager.AppSettings["ReadEndPoint"], 16);
                this.writeEndPointId = (byte)Convert.ToInt16(ConfigurationManager.AppSettings["WriteEndPoint"], 16);
                // A missing key gives false, since Convert.ToBoolean treats a null string as
                // false.
                this.logDriverErrorDebugMessages = Convert.ToBoolean(ConfigurationManager.AppSettings["LogDriverErrorDebugMessages"]);
                // A missing or non-numeric value makes TryParse leave 0, which the next step
                // replaces with 192.
                int.TryParse(ConfigurationManager.AppSettings["layer2USBBufferSize"], out this.layer2USBBufferSize);
                if (this.layer2USBBufferSize == 0)
                {
                    this.layer2USBBufferSize = 192;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="DataLinkUSB2" /> is disposed.
        /// </summary>
        /// <value><c>true</c> if disposed; otherwise, <c>false</c>.</value>
        public bool Disposed { get; private set; }

        /// <summary>
        /// When overridden in a derived class, releases the unmanaged resources used by the <see cref="T:System.ComponentModel.Component" /> and optionally releases the managed resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // No finaliser runs after an explicit Dispose.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.ComponentModel.Component" /> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing"><see langword="true" /> to release both managed and unmanaged resources; <see langword="false" /> to release only unmanaged resources.</param>
        private void Dispose(bool disposing)
        {
            // A second Dispose does nothing.
            if (this.Disposed)
            {
                return;
            }

            if (disposing)
            {
                // free managed resources
                if (this.usbDevice != null)
                {
                    // CloseConnection releases the device only while Connected is true.
                    this.CloseConnection();
                }

                // Endpoints are disposed only if still live and are then dropped, so a closed
                // connection leaves no stale reader or writer.
                if (this.reader != null && !this.reader.IsDisposed)
                {
                    this.reader.Dispose();
                }

                if (this.reader != null)
                {
                    this.reader = null;
                }

                if (this.writer != null && !this.writer.IsDisposed)
                {
                    this.writer.Dispose();
                }

                if (this.writer != null)
                {
                    this.writer = null;
                }

                this.usbDevice = null;

                // Unsubscribing stops device notices from reaching this disposed object.
                this.usbDeviceNotifier.OnDeviceNotify -= this.UsbDeviceNotifier_OnDeviceNotify;
            }

            this.Disposed = true;
        }

        public bool OpenConnection(string adr = null)
        {
            // Returns at once when already connected, so TryReconnectDevice succeeds without
            // reopening.
            if (this.Connected)
            {
                return true;
            }

            try
            {
                lock (lockObject)
                {
                    // Tears down any earlier handle under the lock before opening a new one.
                    if (this.usbDevice != null)
                    {
                        this.writer.Dispose();
                        this.wholeUsbDevice?.ReleaseInterface(0);
                        this.wholeUsbDevice?.Close();
                        this.usbDevice.Close();

                        UsbDevice.Exit();
                    }

                    if (this.usbDeviceFinder == null)
                    {
                        this.usbDeviceFinder = new UsbDeviceFinder((ushort)this.vendorId, (ushort)this.productId);
                    }

                    this.usbDevice = UsbDevice.OpenUsbDevice(this.usbDeviceFinder);

                    // No matching device throws DeviceDisconnectedException, which
                    // TryReconnectDevice counts as one failed attempt.
                    if (this.usbDevice == null)
                    {
                        throw new DeviceDisconnectedException();
                    }

                    this.wholeUsbDevice = this.usbDevice as IUsbDevice;

                    // Whole devices need configuration 1 selected and interface 0 claimed before
                    // their endpoints can be used.
                    if (this.wholeUsbDevice != null)
                    {
                        // This is a "whole" USB device. Before it can be used, the desired configuration and interface must be selected.
                        // Select config #1
                        this.wholeUsbDevice.SetConfiguration(1);

                        // Claim interface #0.
                        this.wholeUsbDevice.ClaimInterface(0);
                    }

                    this.writer = this.usbDevice.OpenEndpointWriter(WriteEndpointID.Ep02);
                    this.reader = this.usbDevice.OpenEndpointReader(ReadEndpointID.Ep01);

                    // Missing endpoints are reported the same way as a missing device.
                    if (this.writer == null || this.reader == null)
                    {
                        throw new DeviceDisconnectedException();
                    }

                    this.Connected = true;
                    return true;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private bool TryReconnectDevice()
        {
            bool isConnected = false;
            // Makes up to Constants.Retries back-to-back attempts, with no pause between them. For
            // example, with 3 retries, three DeviceDisconnectedException failures bring the count
            // to 0 and the loop throws DeviceDisconnectedException.
            int retryCount = Constants.Retries;

            do
            {
                try
                {
                    isConnected = this.OpenConnection();
                    // A successful open resets the count, so the check after the loop passes.
                    retryCount = Constants.Retries;
                }
                catch (DeviceDisconnectedException)
                {
                    retryCount--;
                    continue;
                }
                catch (Exception)
                {
                    // Any other failure ends the retries at once and propagates.
                    throw;
                }

                break;
            }
            while (retryCount > 0);

            // Reached with a count of 0 or less only after every attempt found no device.
            if (retryCount <= 0)
            {
                throw new DeviceDisconnectedException();
            }

            return isConnected;
        }

        /// <summary>
        /// Raises the disconnection event.
        /// </summary>
        private void RaiseDisconnectionEvent()
        {
            // Raised with empty EventArgs; without subscribers nothing happens.
            this.PortClosed?.Invoke(this, new EventArgs());
        }
    }
}
