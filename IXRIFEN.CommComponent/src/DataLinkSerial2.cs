using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace IXRIFEN.CommComponent
{
    /// <summary>
    /// The DataLinkSerial class will provide the API's for Serial protocol.
    /// </summary>
    public sealed class DataLinkSerial2 : IDataLinkLayer2
    {
        /// <summary>
        /// The port object
        /// </summary>
        private SerialPort serialPort = null;

        /// <summary>
        /// The timeout
        /// </summary>
        private int timeout;

        public bool Disposed { get; private set; }

        public bool Connected { get; set; }

        public event EventHandler PortClosed;

        bool IDataLinkLayer2.Disposed
        {
            get
            {
                return this.Disposed;
            }
        }

        bool IDataLinkLayer2.Connected
        {
            get
            {
                return this.Connected;
            }
            set
            {
                this.Connected = value;
            }
        }

        event EventHandler IDataLinkLayer2.PortClosed
        {
            add
            {
                this.PortClosed += value;
            }
            remove
            {
                this.PortClosed -= value;
            }
        }

        /// <summary>
        /// Initializes the serial port based on the parameter send from API call.
        /// </summary>
        /// <param name="portNumber">The port number.</param>
        /// <param name="baudRate">The baud rate.</param>
        /// <param name="timeout">The timeout.</param>
        public void Initialize(CommunicationType communicationType = CommunicationType.Serial, int portNumber = 52034, int baudRate = 9600, int timeout = 100, string ipAddress = null, int? usbDeviceAddress = null)
        {
            try
            {
                // Re-initialising closes any port that is already open, so the same COM port can
                // be reopened with new settings.
                if (this.serialPort != null && this.serialPort.IsOpen)
                {
                    this.serialPort.Close();
                    this.serialPort = null;
                }

                this.serialPort = new SerialPort();
                // The number is prefixed with "COM" to form the port name, for example 3 gives
                // "COM3".
                this.serialPort.PortName = "COM" + portNumber.ToString();
                this.serialPort.BaudRate = baudRate;
                this.serialPort.ReadTimeout = timeout;
                this.serialPort.WriteTimeout = timeout;
                this.serialPort.DataBits = 8;
                this.serialPort.Parity = Parity.None;
                this.serialPort.StopBits = StopBits.One;
                this.serialPort.Handshake = Handshake.None;
                this.serialPort.Open();
                // The timeout is stored only after a successful Open, and it also limits the whole
                // response read in ReadPortData.
                this.timeout = timeout;
            }
            catch (ArgumentNullException)
            {
                throw;
            }
            catch (ArgumentOutOfRangeException)
            {
                throw;
            }
            catch (System.IO.IOException)
            {
                throw;
            }
            catch (InvalidOperationException)
            {
                throw;
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
        }

        /// <summary>
        /// Opens the connection.
        /// </summary>
        /// <param name="adr">The adr.</param>
        /// <returns></returns>
        public bool OpenConnection(string adr = null)
        {
            // With no prior Initialize, this falls back to COM1 at 38400 baud with 10 s timeouts.
            // It returns false only when the port is already open.
            if (this.serialPort == null)
            {
                this.serialPort = new SerialPort();
                this.serialPort.PortName = "COM1";
                this.serialPort.BaudRate = 38400;
                this.serialPort.ReadTimeout = 10000;
                this.serialPort.WriteTimeout = 10000;
                this.serialPort.DataBits = 8;
                this.serialPort.Parity = Parity.None;
                this.serialPort.StopBits = StopBits.One;
                this.serialPort.Handshake = Handshake.None;
                this.serialPort.Open();
                this.timeout = 10000;
                return true;
            }
            else
            {
                if (!this.serialPort.IsOpen)
                {
                    this.serialPort.Open();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Closes the connection.
        /// </summary>
        public void CloseConnection()
        {
            try
            {
                if (this.serialPort != null && this.serialPort.IsOpen)
                {
                    this.serialPort.Close();
                }
            }
            catch (System.IO.IOException)
            {
                throw;
            }
            catch (ArgumentNullException)
            {
                throw;
            }
            catch (ArgumentException)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the com ports.
        /// </summary>
        /// <returns>retPorts</returns>
        /// <exception cref="Win32Exception"></exception>
        string[] IDataLinkLayer2.GetCOMPorts()
        {
            string[] retPorts = null;
            try
            {
                retPorts = SerialPort.GetPortNames();
            }
            catch (Win32Exception)
            {
                throw;
            }

            return retPorts;
        }

        /// <summary>
        /// Reads the data from the serial port.
        /// </summary>
        /// <param name="responceBuff">The response buffer.</param>
        /// <returns>
        /// Data returned from the device.
        /// </returns>
        private byte[] ReadPortData(byte[] responceBuff)
        {
            try
            {
                // Reopening the port drops stale input, so only bytes that arrive afterwards are
                // parsed.
                if (!this.serialPort.IsOpen)
                {
                    this.serialPort.Open();
                    this.serialPort.DiscardInBuffer();
                }

                var readData = new List<byte>();
                // The first 6 bytes hold the header, 0xAA 0xAA followed by a 16-bit little-endian
                // payload length. The total frame length is the payload length plus 8.
                short payLoadLength = 6; // First time read minimum 6bytes.later based on the payload length again read those data
                bool lengthKnown = false;

                using (var timeoutCts = new CancellationTokenSource(this.timeout))
                {
                    var cancelTocken = timeoutCts.Token;
                    // The loop spins without sleeping until enough bytes arrive or the timeout
                    // token fires. The token surfaces as OperationCanceledException, which
                    // WritePortData turns into TimeoutException.
                    while (readData.Count < payLoadLength)
                    {
                        if (cancelTocken.IsCancellationRequested)
                        {
                            cancelTocken.ThrowIfCancellationRequested();
                        }

                        // All available bytes are taken in each pass, so the returned array can
                        // hold more bytes than one frame.
                        while (this.serialPort.BytesToRead > 0)
                        {
                            var data = new byte[this.serialPort.BytesToRead];
                            int count = this.serialPort.Read(data, 0, data.Length);
                            readData.AddRange(data.Take(count));
                        }

                        ////payload Length will be found and stored in payLoadLength Variable
                        if (readData.Count >= payLoadLength && !lengthKnown)
                        {
                            // Without the 0xAA 0xAA marker the expected length stays at 6, so any
                            // 6 or more bytes are returned as they are.
                            if (readData[0] == 0xAA && readData[1] == 0xAA)
                            {
                                var lengthBytes = readData.Skip(2).Take(2).ToArray();

                                // The wire format is little-endian, so on a big-endian host the
                                // bytes are swapped before decoding.
                                if (!BitConverter.IsLittleEndian)
                                {
                                    Array.Reverse(lengthBytes);    // Trick for little Endian
                                }

                                // For example, length bytes 0x0A 0x00 give 10 + 8 = 18 total
                                // bytes. A length above 32759 overflows short and becomes
                                // negative, which ends the loop at once.
                                payLoadLength = BitConverter.ToInt16(lengthBytes, 0);
                                payLoadLength = (short)(payLoadLength + 8);
                                lengthKnown = true;
                            }
                        }
                    }
                }

                return readData.ToArray();
            }
            catch (ObjectDisposedException)
            {
                throw;
            }
            catch (InvalidOperationException)
            {
                throw;
            }
            catch (System.IO.IOException)
            {
                throw;
            }
            catch (ArgumentNullException)
            {
                throw;
            }
            catch (ArgumentOutOfRangeException)
            {
                throw;
            }
            catch (ArgumentException)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the port data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        /// <exception cref="System.TimeoutException">Timeout</exception>
        /// <exception cref="ObjectDisposedException"></exception>
        /// <exception cref="System.IO.IOException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        /// <exception cref="ArgumentException"></exception>
        public byte[] WritePortData(byte[] data, bool isDelayRequired = false)
        {
            try
            {
                // If the port is closed, it is opened before the request is written.
                if (this.serialPort.IsOpen || this.OpenConnection())
                {
                    // Stale unsent output is discarded so that the request goes out alone.
                    this.serialPort.DiscardOutBuffer();
                    this.serialPort.Write(data, 0, data.Length);
                }

                return this.ReadPortData(data);
            }
            catch (OperationCanceledException)
            {
                throw new TimeoutException("Timeout");
            }
            catch (ObjectDisposedException)
            {
                throw;
            }
            catch (System.IO.IOException)
            {
                throw;
            }
            catch (InvalidOperationException)
            {
                throw;
            }
            catch (ArgumentNullException)
            {
                throw;
            }
            catch (ArgumentOutOfRangeException)
            {
                throw;
            }
            catch (ArgumentException)
            {
                throw;
            }
        }

        /// <summary>
        /// When overridden in a derived class, releases the unmanaged resources used by the <see cref="T:System.ComponentModel.Component" /> and optionally releases the managed resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the
        /// <see cref="T:System.ComponentModel.Component" /> and
        /// optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <see langword="true" /> to release both managed and unmanaged
        /// resources; <see langword="false" /> to release only unmanaged
        /// resources.
        /// </param>
        private void Dispose(bool disposing)
        {
            if (this.Disposed)
            {
                return;
            }

            if (disposing)
            {
                if (this.serialPort != null)
                {
                    if (this.serialPort.IsOpen)
                    {
                        this.serialPort.Close();
                    }

                    this.serialPort = null;
                }
            }

            this.Disposed = true;
        }

        public Tuple<string, int>[] GetUSBDeviceList()
        {
            throw new NotImplementedException();
        }
    }
}
