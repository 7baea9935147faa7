/*
 * Exchanges request and reply datagrams with a device over UDP on IPv4. Initialize stores the
 * mode, port and device address. OpenConnection creates a broadcast-enabled socket, binds it to a
 * local adapter address and records every local IPv4 address. WritePortData opens the socket when
 * it is null, sends the request and hands off to ReadPortData. ReadPortData skips datagrams from
 * the host's own addresses and accepts replies only from the first device that answered.
 * CloseConnection nulls the socket and clears that pinned address, so the next WritePortData call
 * opens a fresh socket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace IXRIFEN.CommComponent
{
    public sealed class DataLinkEthernet2 : IDataLinkLayer2
    {
        /// <summary>
        /// Set only by TryReconnectDevice, from the result of OpenConnection.
        /// </summary>
        private bool connected = false;

        /// <summary>
        /// Chooses between the broadcast path (EthernetDirect) and the fixed-device path
        /// (EthernetViaHub) in OpenConnection, WritePortData and TryReconnectDevice; Initialize
        /// overwrites this default.
        /// </summary>
        private CommunicationType communicationType = CommunicationType.EthernetDirect;

        /// <summary>
        /// default value is 0 - EthernetDirect as per API Encoder
        /// </summary>
        private byte CommType = 0;

        /// <summary>
        /// The port number
        /// </summary>
        private int portNumber;

        /// <summary>
        /// The buffer size
        /// </summary>
        private int layer2EthernetBufferSize = 192;

        /// <summary>
        /// The socket
        /// </summary>
        private Socket _socket;

        /// <summary>
        /// The local end point
        /// </summary>
        private IPEndPoint localEndPoint;

        /// <summary>
        /// The broadcast end point
        /// </summary>
        private IPEndPoint broadcastEndPoint;

        /// <summary>
        /// The sender end point
        /// </summary>
        private EndPoint senderEndPoint;

        /// <summary>
        /// OurLocal IP
        /// </summary>
        private IPAddress localIP;

        /// <summary>
        /// The temporary IPAD
        /// </summary>
        private string pinnedDeviceIPAddress = string.Empty;

        /// <summary>
        /// The ip address
        /// </summary>
        private string ipAddress = string.Empty;

        /// <summary>
        /// The timeout
        /// </summary>
        private int timeout = 2000;

        /// <summary>
        /// The list of local IP
        /// </summary>
        private List<IPAddress> listOfLocalIP = new List<IPAddress>();

        /// <summary>
        /// The connected ipadress
        /// </summary>
        private string connectedIPAdress;

        /// <summary>
        /// List of IPaddress . Used for PC with multiple Network Adaptors
        /// </summary>
        private List<string> ipAddressList = new List<string>();

        /// <summary>
        /// Set once by Dispose(bool), so later Dispose calls return at once.
        /// </summary>
        public bool Disposed { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="DataLinkEthernet2"/> is connected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if connected; otherwise, <c>false</c>.
        /// </value>
        public bool Connected
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Event to communicate if the communication is lost.
        /// </summary>
        public event EventHandler PortClosed;

        /// <summary>
        /// Initializes the of UDP components
        /// </summary>
        public void Initialize(CommunicationType communicationType = CommunicationType.EthernetDirect, int portNumber = 52035, int baudRate = 9600, int timeout = 5000, string ipAddress = null, int? usbDeviceAddress = null)
        {
            // Only the mode, port and device address are kept; the socket's receive timeout comes
            // from the timeout field (2000 ms), not from the timeout argument.
            this.communicationType = communicationType;
            this.portNumber = portNumber;
            this.ipAddress = ipAddress;
            // Snapshot of the local Ethernet IPv4 addresses; OpenConnection takes it again, and
            // WritePortData walks this list in hub mode.
            this.listOfLocalIP = this.GetEthernetIPv4();
        }

        private void Client_PortClosed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Open a Socket connection to the Currently OnLine device
        /// </summary>
        /// <returns></returns>
        public bool OpenConnection(string adr = null)
        {
            try
            {
                // Every call builds a new socket, so the call that binds always gets an unbound
                // one.
                this.CreateSocketObject();
                // Taken again here so that adapters which came up after Initialize are included.
                this.listOfLocalIP = this.GetEthernetIPv4();
                if (this.communicationType == CommunicationType.EthernetDirect)
                {
                    this.broadcastEndPoint = new IPEndPoint(IPAddress.Broadcast, this.portNumber);
                    // Any:0 is only a placeholder; ReceiveFrom overwrites it with the address that
                    // actually sent each datagram.
                    this.senderEndPoint = new IPEndPoint(IPAddress.Any, 0);
                    // With no configured address the socket binds to the first qualifying adapter,
                    // on the same port number the device is addressed on.
                    if (string.IsNullOrEmpty(this.ipAddress))
                    {
                        if (this.listOfLocalIP.Count > 0)
                        {
                            this.localEndPoint = new IPEndPoint(this.listOfLocalIP[0], this.portNumber);
                        }
                    }
                    else
                    {
                        this.localEndPoint = new IPEndPoint(IPAddress.Parse(this.ipAddress), this.portNumber);
                    }

                    this._socket.Bind(this.localEndPoint);
                }
                else
                {
                    // In hub mode both the send target and the expected sender are the device's
                    // own unicast address, so ipAddress must have been set by Initialize;
                    // IPAddress.Parse throws on null.
                    this.broadcastEndPoint = new IPEndPoint(IPAddress.Parse(this.ipAddress), this.portNumber);
                    this.senderEndPoint = new IPEndPoint(IPAddress.Parse(this.ipAddress), this.portNumber);

                    /* To avoid data communication issue only this Ip address will be alllowed to communicate*/
                    this.localEndPoint = new IPEndPoint(IPAddress.Parse(adr), this.portNumber);

                    this._socket.Bind(this.localEndPoint);
                }

                // Fills ipAddressList, which ReadPortData uses to drop the host's own broadcasts
                // when they are looped back to it.
                this.GetEthernetIPAddress();

                // Mirrors the active mode as its byte value.
                this.CommType = (byte)this.communicationType;
            }
            catch (Exception)
            {
                // Rethrown unchanged, so OpenConnection either returns true or throws and never
                // returns false.
                throw;
            }

            return true;
        }

        /// <summary>
        /// Closes the connection.
        /// </summary>
        public void CloseConnection()
        {
            try
            {
                // Clearing pinnedDeviceIPAddress lets the next connection accept a different responding
                // device.
                this.pinnedDeviceIPAddress = string.Empty;
                // Nulling the endpoints and the socket is what makes WritePortData and
                // TryReconnectDevice open a new socket on their next call.
                this.localEndPoint = null;
                this.broadcastEndPoint = null;
                this.senderEndPoint = null;
                this._socket?.Close();
                this._socket?.Dispose();
                this._socket = null;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Creates the UDP object.
        /// </summary>
        public void CreateSocketObject()
        {
            // IPv4 datagram socket; one socket carries both the request and its reply.
            this._socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            this._socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, true);
            // ReceiveFrom gives up after this many milliseconds and throws a SocketException with
            // error code TimedOut.
            this._socket.ReceiveTimeout = this.timeout;
        }

        /// <summary>
        /// Not Applicable for Ethernet communication
        /// </summary>
        /// <exception cref="NotSupportedException"></exception>
        string[] IDataLinkLayer2.GetCOMPorts()
        {
            // Ethernet has no COM ports, so this explicit interface member always throws.
            throw new NotSupportedException("Operation not supported for Ethernet communication");
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            // A second Dispose does nothing, and CloseConnection runs only on the first.
            if (Disposed)
            {
                return;
            }
            if (disposing)
            {
                this.CloseConnection();
            }
            Disposed = true;
        }

        /// <summary>
        /// Not Applicable for ETHERNET COMM
        /// </summary>
        /// <returns></returns>
        /// <exception cref="NotImplementedException"></exception>
        public Tuple<string, int>[] GetUSBDeviceList()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Tries the reconnect the device when the sender and receiver comport are mismatched
        /// </summary>
        /// <returns></returns>
        private bool TryReconnectDevice()
        {
            // Reconnects only when there is no socket; if a socket exists, the last stored value
            // of connected is returned unchanged.
            try
            {
                if (this._socket == null)
                {
                    if (this.communicationType == CommunicationType.EthernetDirect)
                    {
                        this.connected = this.OpenConnection();
                    }
                    else if (this.communicationType == CommunicationType.EthernetViaHub)
                    {
                        // In hub mode each local adapter is tried in turn. A bind failure is
                        // swallowed and the next adapter is tried, and the first adapter that
                        // opens is kept.
                        var ipLists = this.GetEthernetIPv4();
                        foreach (var ip in ipLists)
                        {
                            try
                            {
                                this.connected = this.OpenConnection(ip.ToString());
                                if (this.connected)
                                {
                                    break;
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            return this.connected;
        }

        /// <summary>
        /// Writes the port data which need to be sent for hardware
        /// </summary>
        /// <param name="data">The data.</param>
        public byte[] WritePortData(byte[] data, bool isDelayRequired = false)
        {
            try
            {
                byte[] retData = null;

                // Without a socket the connection is opened here; with a socket, the existing one
                // is reused without a reopen.
                if (this._socket == null)
                {
                    if (this.communicationType == CommunicationType.EthernetDirect)
                    {
                        if (this.OpenConnection())
                        {
                            this._socket.SendTo(data, this.broadcastEndPoint);
                            retData = this.ReadPortData();
                            return retData;
                        }
                    }
                    else if (this.communicationType == CommunicationType.EthernetViaHub)
                    {
                        // With no qualifying Ethernet adapter, hub mode returns null without
                        // sending anything.
                        if (this.listOfLocalIP == null || this.listOfLocalIP.Count == 0)
                        {
                            return retData;
                        }
                        else
                        {
                            // An exception from OpenConnection itself is not caught inside this
                            // loop; it goes to the outer handler, which closes the socket and
                            // rethrows.
                            foreach (var ip in this.listOfLocalIP)
                            {
                                // If the send or receive fails on one adapter, the error is
                                // swallowed, the socket is closed and the next adapter is opened.
                                if (this.OpenConnection(ip.ToString()))
                                {
                                    try
                                    {
                                        this._socket.SendTo(data, this.broadcastEndPoint);
                                        retData = this.ReadPortData();
                                        // Records the adapter that got a reply; Clear resets it.
                                        this.connectedIPAdress = ip.ToString();
                                        break;
                                    }
                                    catch (Exception)
                                    {
                                        this.CloseConnection();
                                    }
                                }
                            }

                            // Null when every adapter's send or receive failed.
                            return retData;
                        }
                    }
                }
                else
                {
                    this._socket.SendTo(data, this.broadcastEndPoint);
                    retData = this.ReadPortData();
                    return retData;
                }

                // Reached only when there is no socket and the mode is neither Ethernet mode.
                return null;
            }
            catch (Exception)
            {
                // Any send or receive failure closes the socket, which also clears the pinned
                // device address; the next call then starts over with a new socket.
                this.CloseConnection();
                throw;
            }
        }

        public void Clear()
        {
            this.connectedIPAdress = null;
        }

        /// <summary>
        /// Read the Data received from the device
        /// </summary>
        /// <returns></returns>
        private byte[] ReadPortData()
        {
            try
            {
                int dataSize = 0;
                // Each datagram is received into a buffer of layer2EthernetBufferSize bytes, 192.
                byte[] buff = new byte[this.layer2EthernetBufferSize];

                try
                {
                    // Each ReceiveFrom waits up to the receive timeout, so every discarded echo
                    // can add up to 2000 ms before the real reply arrives.
                    do
                    {
                        dataSize = this._socket.ReceiveFrom(buff, ref this.senderEndPoint);
                    }
                    while (this.ipAddressList.Contains(((IPEndPoint)this.senderEndPoint).Address.ToString()));

                    // The first device to answer after a connection is opened becomes the only
                    // sender accepted until CloseConnection clears it.
                    if (string.IsNullOrEmpty(this.pinnedDeviceIPAddress))
                    {
                        this.pinnedDeviceIPAddress = ((IPEndPoint)this.senderEndPoint).Address.ToString();
                    }

                    // A reply from any other address throws. The catch in WritePortData then
                    // closes the socket, and the next exchange may pin a new device.
                    if (!((IPEndPoint)this.senderEndPoint).Address.ToString().Equals(this.pinnedDeviceIPAddress))
                    {
                        throw new Exception("Operation not allowed as more than one headers are connected via ethernet");
                    }

                    // Trimmed to the received length; for example, a 20-byte datagram in the
                    // 192-byte buffer gives a 20-byte array.
                    var retBuff = new byte[dataSize];
                    Array.Copy(buff, retBuff, dataSize);

                    return retBuff;
                }
                catch (SocketException exe) when (exe.SocketErrorCode == SocketError.TimedOut)
                {
                    throw;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the ethernet ip address.
        /// </summary>
        private void GetEthernetIPAddress()
        {
            try
            {
                // Covers every interface of every type and status, including loopback, so any
                // address this host could send from is known. Addresses are added without
                // duplicates and stay in the list across calls.
                NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();

                foreach (NetworkInterface nic in nics)
                {
                    foreach (UnicastIPAddressInformation unicastIPAddressInformation in nic.GetIPProperties().UnicastAddresses)
                    {
                        if (unicastIPAddressInformation.Address.AddressFamily == AddressFamily.InterNetwork && !this.ipAddressList.Contains(unicastIPAddressInformation.Address.ToString()))
                        {
                            this.ipAddressList.Add(unicastIPAddressInformation.Address.ToString());
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the ethernet i pv4.
        /// </summary>
        /// <returns></returns>
        private List<IPAddress> GetEthernetIPv4()
        {
            try
            {
                var iplist = new List<IPAddress>();

                foreach (var nic in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
                {
                    // Only Ethernet-type interfaces that are up qualify, so wireless, loopback and
                    // down adapters are left out.
                    if (nic.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Ethernet && nic.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up)
                    {
                        foreach (var addr in nic.GetIPProperties().UnicastAddresses)
                        {
                            // IPv4 only, and link-local 169.254.x.x addresses are skipped. The
                            // order follows interface enumeration, and OpenConnection binds to the
                            // first entry.
                            if (addr.Address.AddressFamily == AddressFamily.InterNetwork && !addr.Address.ToString().StartsWith("169.254"))
                            {
                                iplist.Add(addr.Address);
                            }
                        }
                    }
                }

                return iplist;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
