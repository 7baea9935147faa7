// Stand-in for the header device of the modular I/O hardware, not the device's firmware. It lets the project's own
// communication code (001's ApplicationLayer7, TransportLayer4 and DataLinkEthernet2) run up to the socket: it listens
// on UDP, by default on 127.0.0.2:52034, an address that no interface owns, because the host drops replies from its own
// addresses. It speaks the block protocol as TransportLayer4 implements it and answers every service code that
// ApplicationLayer7 sends with the 2-byte status and the reply layout its callers parse, from the state it keeps: the
// header info and scan list it was started with, the configuration image a download stores, memory areas per memory
// type, the forced-output and online-parameter lists, SDO objects and per-slot load-cell calibration values.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace MioDevice
{
    /// <summary>
    /// An I/O module the scan reports after the header, in slot order from slot 1.
    /// </summary>
    public sealed class ScannedModule
    {
        public string OrderingCode { get; set; }
        public string Version { get; set; } = "1.0.0.0";
    }

    /// <summary>
    /// The load-cell settings of one slot, as service 0x70 reports them, and the raw count the simulated load cell gives
    /// for a weight: ZeroRawCount + weight * RawCountsPerWeightUnit.
    /// </summary>
    public sealed class LoadCellSettings
    {
        public uint RatedCapacity { get; set; } = 500;
        public byte RatedOutput { get; set; } = 1;
        public byte NumberOfLoadCells { get; set; } = 1;
        public int MaximumCapacity { get; set; } = 500;
        public byte MinimumDivision { get; set; } = 1;
        public byte DecimalPoint { get; set; }
        public byte Unit { get; set; }
        public int ZeroRawCount { get; set; } = 1000;
        public int RawCountsPerWeightUnit { get; set; } = 10;
    }

    /// <summary>
    /// The configuration the stand-in is started with.
    /// </summary>
    public sealed class HeaderDeviceOptions
    {
        public ushort VendorId { get; set; } = 1;
        public string OrderingCode { get; set; } = "M-EIP-H";
        /// <summary>Versions are written "d.c.b.a", as the host shows them.</summary>
        public string DeviceVersion { get; set; } = "1.0.0.0";
        public string HardwareVersion { get; set; } = "1.0.0.0";
        public string FirmwareVersion { get; set; } = "1.0.0.0";
        public List<ScannedModule> Modules { get; set; } = new List<ScannedModule>();
        /// <summary>Slot number and redundancy status (005 HeaderStatus: 1 non-redundant, 2 control, 3 standby) of service 0x15.</summary>
        public short HeaderSlotNumber { get; set; } = 131;
        public short HeaderStatus { get; set; } = 3;
        /// <summary>The field bus service 0xF1 reports once a configuration is stored.</summary>
        public short FieldBusId { get; set; }
        /// <summary>Bytes of each memory area, memory types 1 to 14.</summary>
        public int MemoryAreaSize { get; set; } = 4096;
        public Dictionary<byte, LoadCellSettings> LoadCells { get; set; } = new Dictionary<byte, LoadCellSettings>();
    }

    /// <summary>
    /// The stand-in header device. Start it on an endpoint, point the host at that address in EthernetViaHub mode with
    /// the same port, and stop or dispose it after use.
    /// </summary>
    public sealed class HeaderDevice : IDisposable
    {
        public const int DefaultPort = 52034;
        public static readonly IPEndPoint DefaultEndPoint = new IPEndPoint(IPAddress.Parse("127.0.0.2"), DefaultPort);

        // Frame layout of TransportLayer4: data blocks AA AA | len | blockNo | chk | last | data, acknowledgements
        // 55 55 | type | blockNo. The host reads at most 192 bytes a datagram, so a response block carries at most 184.
        private const int BlockHeaderSize = 8;
        private const int MaxResponseBlockData = 184;
        private const int ConfigurationRequestSize = 2048;
        private const ushort PositiveAcknowledge = 0x0A, NegativeAcknowledge = 0x14, EthernetBusyAcknowledge = 0x28;
        private const byte Success = 4, Null = 1;
        private const short Control = 2, Standby = 3;

        // Status codes of OnlineOperationsService's lookup.
        private enum Status : ushort
        {
            Ok = 0x0000, AlreadyConnected = 0x0001, AlreadyDisconnected = 0x0002, InvalidOffset = 0x0003,
            InvalidMemoryType = 0x0004, InvalidSize = 0x0005, NoSdoRequest = 0x0007, SdoError = 0x0009,
            InvalidService = 0x000A, VerifyError = 0x000B, UploadError = 0x000E, NotSupported = 0x0012,
            CalibrationNotCompleted = 0x0014, StandbyHeaderNotPresent = 0x0092
        }

        private sealed class Exchange
        {
            public readonly List<byte> Request = new List<byte>();
            public short NextBlock = 1;
            public List<byte[]> Response;
        }

        private sealed class LoadCellState
        {
            public byte Mode, Method;
            public readonly Dictionary<byte, byte[]> Tables = new Dictionary<byte, byte[]>();
        }

        private readonly HeaderDeviceOptions options;
        private readonly object gate = new object();
        private readonly Dictionary<IPEndPoint, Exchange> exchanges = new Dictionary<IPEndPoint, Exchange>();
        private readonly Dictionary<byte, byte[]> memory = new Dictionary<byte, byte[]>();
        private readonly List<byte[]> forcedOutputs = new List<byte[]>();
        private readonly List<byte[]> parameters = new List<byte[]>();
        private readonly Dictionary<string, byte[]> sdoObjects = new Dictionary<string, byte[]>();
        private readonly Dictionary<byte, LoadCellState> loadCells = new Dictionary<byte, LoadCellState>();
        private List<byte> image = new List<byte>();
        private int uploadOffset;
        private bool connected, outputTestMode;
        private short headerStatus;
        private byte[] pendingSdo;
        private UdpClient client;
        private CancellationTokenSource stopping;
        private Task receiving;

        public HeaderDevice(HeaderDeviceOptions options = null)
        {
            this.options = options ?? new HeaderDeviceOptions();
            this.headerStatus = this.options.HeaderStatus;
        }

        /// <summary>
        /// While set, every request block is answered with the "busy over Ethernet" acknowledgement, as when another
        /// instance of the tool holds the header.
        /// </summary>
        public bool BusyOverEthernet { get; set; }

        public void Start(IPEndPoint endPoint = null)
        {
            this.client = new UdpClient(endPoint ?? DefaultEndPoint);
            this.stopping = new CancellationTokenSource();
            this.receiving = Task.Run(() => this.ReceiveLoop(this.stopping.Token));
        }

        public void Stop()
        {
            if (this.client == null)
            {
                return;
            }
            this.stopping.Cancel();
            this.client.Dispose();
            this.receiving.Wait();
            this.stopping.Dispose();
            this.client = null;
        }

        public void Dispose() => this.Stop();

        private async Task ReceiveLoop(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    UdpReceiveResult received = await this.client.ReceiveAsync(token);
                    byte[] reply;
                    lock (this.gate)
                    {
                        reply = this.HandleFrame(received.RemoteEndPoint, received.Buffer);
                    }
                    if (reply != null)
                    {
                        await this.client.SendAsync(reply, reply.Length, received.RemoteEndPoint);
                    }
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                catch (SocketException)
                {
                    // A peer that went away does not stop the device.
                }
            }
        }

        #region Transport (TransportLayer4's side of the exchange)

        private byte[] HandleFrame(IPEndPoint from, byte[] frame)
        {
            if (frame.Length >= BlockHeaderSize && frame[0] == 0xAA && frame[1] == 0xAA)
            {
                return this.HandleDataBlock(from, frame);
            }
            if (frame.Length == 6 && frame[0] == 0x55 && frame[1] == 0x55)
            {
                return this.HandleAcknowledgement(from, BitConverter.ToUInt16(frame, 2), BitConverter.ToInt16(frame, 4));
            }
            return null;
        }

        private byte[] HandleDataBlock(IPEndPoint from, byte[] frame)
        {
            short blockNumber = BitConverter.ToInt16(frame, 4);
            int length = BitConverter.ToInt16(frame, 2);
            if (frame[6] != Checksum(frame) || length != frame.Length - BlockHeaderSize)
            {
                return Acknowledgement(NegativeAcknowledge, blockNumber);
            }
            if (this.BusyOverEthernet)
            {
                return Acknowledgement(EthernetBusyAcknowledge, blockNumber);
            }
            if (blockNumber == 1 || !this.exchanges.ContainsKey(from))
            {
                this.exchanges[from] = new Exchange();
            }
            var exchange = this.exchanges[from];
            // A block the host sends again is acknowledged again but taken only once.
            if (blockNumber == exchange.NextBlock)
            {
                exchange.Request.AddRange(frame.Skip(BlockHeaderSize));
                exchange.NextBlock++;
                if (frame[7] == 1)
                {
                    exchange.Response = ResponseBlocks(this.Execute(exchange.Request.ToArray()));
                }
            }
            return Acknowledgement(PositiveAcknowledge, blockNumber);
        }

        private byte[] HandleAcknowledgement(IPEndPoint from, ushort type, short blockNumber)
        {
            // With no response pending, an acknowledgement is answered with one, which the host takes as "no data".
            if (!this.exchanges.TryGetValue(from, out var exchange) || exchange.Response == null)
            {
                return Acknowledgement(PositiveAcknowledge, blockNumber);
            }
            if (type == NegativeAcknowledge)
            {
                return exchange.Response[Math.Clamp((int)blockNumber, 1, exchange.Response.Count) - 1];
            }
            // The poll (block 0) asks for block 1, a positive acknowledgement of block n for block n + 1; the one for
            // the last block closes the exchange and still gets an answer.
            if (blockNumber >= 0 && blockNumber < exchange.Response.Count)
            {
                return exchange.Response[blockNumber];
            }
            this.exchanges.Remove(from);
            return Acknowledgement(PositiveAcknowledge, blockNumber);
        }

        private static List<byte[]> ResponseBlocks(byte[] data)
        {
            var blocks = new List<byte[]>();
            for (int offset = 0; offset < data.Length; offset += MaxResponseBlockData)
            {
                var blockData = data.Skip(offset).Take(MaxResponseBlockData).ToArray();
                var block = new List<byte> { 0xAA, 0xAA };
                block.AddRange(BitConverter.GetBytes((short)blockData.Length));
                block.AddRange(BitConverter.GetBytes((short)(blocks.Count + 1)));
                block.Add(0);
                block.Add(offset + MaxResponseBlockData >= data.Length ? (byte)1 : (byte)0);
                block.AddRange(blockData);
                var frame = block.ToArray();
                frame[6] = Checksum(frame);
                blocks.Add(frame);
            }
            return blocks;
        }

        private static byte[] Acknowledgement(ushort type, short blockNumber)
        {
            return new byte[] { 0x55, 0x55 }.Concat(BitConverter.GetBytes(type)).Concat(BitConverter.GetBytes(blockNumber)).ToArray();
        }

        /// <summary>
        /// The 8-bit sum of every frame byte except the checksum byte at index 6.
        /// </summary>
        private static byte Checksum(byte[] frame)
        {
            byte sum = 0;
            for (int i = 0; i < frame.Length; i++)
            {
                if (i != 6)
                {
                    sum = (byte)(sum + frame[i]);
                }
            }
            return sum;
        }

        #endregion

        #region Services (ApplicationLayer7's service codes)

        private byte[] Execute(byte[] request)
        {
            try
            {
                switch (request[0])
                {
                    case 0x10: return Reply(Status.Ok, this.HeaderInfo());
                    case 0x11: return this.Connect();
                    case 0x12: return this.Disconnect();
                    case 0x13: return this.Reset();
                    case 0x14: return Reply(Status.Ok, this.ScanList());
                    case 0x15: return Reply(Status.Ok, BitConverter.GetBytes(this.options.HeaderSlotNumber).Concat(BitConverter.GetBytes(this.headerStatus)));
                    case 0x20: this.image = new List<byte>(); this.uploadOffset = 0; return Reply(Status.Ok);
                    case 0x21: this.image.AddRange(request.Skip(1)); return Reply(Status.Ok);
                    case 0x22: return Reply(this.ImageIsValid() ? Status.Ok : Status.VerifyError);
                    case 0x23: return this.StartUpload();
                    case 0x24: return this.Upload();
                    case 0x30: return this.ReadMemory(request);
                    case 0x31: return this.WriteMemory(request);
                    case 0x40: return this.WriteParameters(request);
                    case 0x41: return Reply(Status.Ok, Records(request, 5).Select(r => this.parameters.Any(p => SameKey(p, 1, r, 1, 4)) ? Success : Null));
                    case 0x42: return this.ClearList(this.parameters, request, 1, 0, 4);
                    case 0x43: return Reply(Status.Ok, ListReply(this.parameters.Select(p => p.Concat(new[] { Success }).ToArray())));
                    case 0x50: this.outputTestMode = request[1] != 0; return Reply(Status.Ok);
                    case 0x51: return this.WriteForcedOutputs(request);
                    case 0x52: return this.ClearList(this.forcedOutputs, request, 0, 0, 5);
                    case 0x53: return Reply(Status.Ok, ListReply(this.forcedOutputs));
                    case 0x60: return this.RegisterSdo(request);
                    case 0x61: return this.ReadSdoResult();
                    case 0x70: return this.LoadCell(request[1], (cell, settings) => Reply(Status.Ok, CalibrationSettings(settings)));
                    case 0x71: return this.LoadCell(request[1], (cell, settings) => { cell.Mode = request[2]; return Reply(Status.Ok); });
                    case 0x72: return this.LoadCell(request[1], (cell, settings) => { cell.Method = request[2]; return Reply(Status.Ok); });
                    case 0x73: return this.LoadCell(request[1], (cell, settings) => Reply(Status.Ok, BitConverter.GetBytes(RawCount(settings, BitConverter.ToUInt32(request, 3)))));
                    case 0x74: return this.LoadCell(request[1], (cell, settings) => { cell.Tables[request[2]] = request.Skip(3).Take(24).ToArray(); return Reply(Status.Ok); });
                    case 0x75: return this.LoadCell(request[1], (cell, settings) => cell.Tables.TryGetValue(request[2], out var table) ? Reply(Status.Ok, new[] { request[2] }.Concat(table)) : Reply(Status.CalibrationNotCompleted));
                    case 0xF0: return this.SwitchHeaderStatus();
                    case 0xF1: return Reply(Status.Ok, BitConverter.GetBytes(this.image.Count > 0 ? this.options.FieldBusId : (short)0));
                    default: return Reply(Status.InvalidService);
                }
            }
            catch (Exception ex) when (ex is ArgumentException || ex is IndexOutOfRangeException)
            {
                // A request shorter than its service needs.
                return Reply(Status.InvalidSize);
            }
        }

        private static byte[] Reply(Status status, IEnumerable<byte> data = null)
        {
            return BitConverter.GetBytes((ushort)status).Concat(data ?? Enumerable.Empty<byte>()).ToArray();
        }

        private IEnumerable<byte> HeaderInfo()
        {
            var versions = new byte[24];
            VersionBytes(this.options.DeviceVersion).CopyTo(versions, 0);
            VersionBytes(this.options.HardwareVersion).CopyTo(versions, 4);
            VersionBytes(this.options.FirmwareVersion).CopyTo(versions, 8);
            return BitConverter.GetBytes(this.options.VendorId).Concat(OrderingCodeBytes(this.options.OrderingCode)).Concat(versions);
        }

        private IEnumerable<byte> ScanList()
        {
            var records = new List<byte> { (byte)(this.options.Modules.Count + 1) };
            foreach (var (orderingCode, version) in new[] { (this.options.OrderingCode, this.options.DeviceVersion) }
                .Concat(this.options.Modules.Select(m => (m.OrderingCode, m.Version))))
            {
                records.AddRange(OrderingCodeBytes(orderingCode));
                records.AddRange(VersionBytes(version));
                records.Add(0);
            }
            return records;
        }

        /// <summary>
        /// The host shows the 4 version bytes as "b3.b2.b1.b0", so "1.2.3.4" is sent as 4 3 2 1.
        /// </summary>
        private static byte[] VersionBytes(string version)
        {
            var bytes = new byte[4];
            var parts = version.Split('.').Select(byte.Parse).ToArray();
            for (int i = 0; i < parts.Length && i < 4; i++)
            {
                bytes[3 - i] = parts[i];
            }
            return bytes;
        }

        private static byte[] OrderingCodeBytes(string orderingCode)
        {
            var bytes = new byte[17];
            var text = Encoding.UTF8.GetBytes(orderingCode ?? string.Empty);
            Array.Copy(text, bytes, Math.Min(text.Length, bytes.Length));
            return bytes;
        }

        private byte[] Connect()
        {
            if (this.connected)
            {
                return Reply(Status.AlreadyConnected);
            }
            this.connected = true;
            // Flags: bit 0 configuration invalid, bit 1 output test mode, bit 2 forced outputs, bit 3 online parameters;
            // then the checksum field of the stored image (bytes 22 to 25), which the host compares with its own.
            int flags = (this.ImageIsValid() ? 0 : 1) | (this.outputTestMode ? 2 : 0) | (this.forcedOutputs.Count > 0 ? 4 : 0) | (this.parameters.Count > 0 ? 8 : 0);
            var checksum = this.image.Count >= 26 ? this.image.Skip(22).Take(4) : new byte[4];
            return Reply(Status.Ok, BitConverter.GetBytes((ushort)flags).Concat(checksum));
        }

        private byte[] Disconnect()
        {
            if (!this.connected)
            {
                return Reply(Status.AlreadyDisconnected);
            }
            this.connected = false;
            return Reply(Status.Ok);
        }

        /// <summary>
        /// A restart ends the session, the output test mode, forcing and calibration modes; stored data stays.
        /// </summary>
        private byte[] Reset()
        {
            this.connected = false;
            this.outputTestMode = false;
            this.forcedOutputs.Clear();
            this.pendingSdo = null;
            foreach (var cell in this.loadCells.Values)
            {
                cell.Mode = 0;
            }
            return Reply(Status.Ok);
        }

        /// <summary>
        /// The image as 004's compiler writes it: a 26-byte file header, the body and a 2-byte trailer, with the
        /// checksum byte at offset 22 making the sum of all bytes but the trailer a multiple of 256.
        /// </summary>
        private bool ImageIsValid()
        {
            return this.image.Count >= 28 && this.image.Take(this.image.Count - 2).Sum(b => b) % 256 == 0;
        }

        private byte[] StartUpload()
        {
            if (this.image.Count == 0)
            {
                return Reply(Status.UploadError);
            }
            this.uploadOffset = 0;
            return Reply(Status.Ok, BitConverter.GetBytes(this.DeclaredSize()));
        }

        /// <summary>
        /// An upload gives the size the image declares at bytes 14 to 17 and that many bytes: the image without its
        /// 2-byte trailer.
        /// </summary>
        private int DeclaredSize()
        {
            return this.image.Count >= 18 ? BitConverter.ToInt32(this.image.Skip(14).Take(4).ToArray(), 0) : this.image.Count;
        }

        private byte[] Upload()
        {
            if (this.uploadOffset >= this.DeclaredSize())
            {
                return Reply(Status.UploadError);
            }
            var block = this.image.Take(this.DeclaredSize()).Skip(this.uploadOffset).Take(ConfigurationRequestSize).ToArray();
            this.uploadOffset += block.Length;
            return Reply(Status.Ok, block);
        }

        /// <summary>
        /// Request: code, type, offset:int32, then the length as int16 (8 bytes in all).
        /// </summary>
        private byte[] ReadMemory(byte[] request)
        {
            int offset = BitConverter.ToInt32(request, 2);
            int length = BitConverter.ToInt16(request, 6);
            return this.MemoryAccess(request[1], offset, length, area => Reply(Status.Ok, area.Skip(offset).Take(length)));
        }

        private byte[] WriteMemory(byte[] request)
        {
            int offset = BitConverter.ToInt32(request, 2);
            var data = request.Skip(8).Take(BitConverter.ToInt16(request, 6)).ToArray();
            return this.MemoryAccess(request[1], offset, data.Length, area => { data.CopyTo(area, offset); return Reply(Status.Ok); });
        }

        private byte[] MemoryAccess(byte memoryType, int offset, int length, Func<byte[], byte[]> access)
        {
            if (memoryType < 1 || memoryType > 14)
            {
                return Reply(Status.InvalidMemoryType);
            }
            if (!this.memory.TryGetValue(memoryType, out var area))
            {
                area = this.memory[memoryType] = new byte[this.options.MemoryAreaSize];
            }
            if (offset < 0 || offset >= area.Length)
            {
                return Reply(Status.InvalidOffset);
            }
            if (length <= 0 || offset + length > area.Length)
            {
                return Reply(Status.InvalidSize);
            }
            return access(area);
        }

        /// <summary>
        /// Request: code, count, then count records of equal size.
        /// </summary>
        private static IEnumerable<byte[]> Records(byte[] request, int recordSize)
        {
            int count = request[1];
            if (request.Length - 2 != count * recordSize)
            {
                throw new ArgumentException("record size");
            }
            return Enumerable.Range(0, count).Select(i => request.Skip(2 + i * recordSize).Take(recordSize).ToArray());
        }

        private static bool SameKey(byte[] a, int aOffset, byte[] b, int bOffset, int keySize)
        {
            return a.Skip(aOffset).Take(keySize).SequenceEqual(b.Skip(bOffset).Take(keySize));
        }

        private static IEnumerable<byte> ListReply(IEnumerable<byte[]> records)
        {
            var list = records.ToList();
            return new[] { (byte)list.Count }.Concat(list.SelectMany(r => r));
        }

        /// <summary>
        /// A record replaces the stored one with the same key, else it is added.
        /// </summary>
        private static void Store(List<byte[]> list, byte[] record, int keyOffset, int keySize)
        {
            list.RemoveAll(stored => SameKey(stored, keyOffset, record, keyOffset, keySize));
            list.Add(record);
        }

        /// <summary>
        /// Online parameters: records of module, then module, subindex and index (the key), size and value.
        /// </summary>
        private byte[] WriteParameters(byte[] request)
        {
            foreach (var record in Records(request, 10))
            {
                Store(this.parameters, record, 1, 4);
            }
            return Reply(Status.Ok);
        }

        /// <summary>
        /// Forced values: records of force type and offset (the key), size, value and mask.
        /// </summary>
        private byte[] WriteForcedOutputs(byte[] request)
        {
            foreach (var record in Records(request, 14))
            {
                Store(this.forcedOutputs, record, 0, 5);
            }
            return Reply(Status.Ok);
        }

        /// <summary>
        /// A count of 0 clears the whole list; else each record's key, at recordKeyOffset, removes its entry.
        /// </summary>
        private byte[] ClearList(List<byte[]> list, byte[] request, int storedKeyOffset, int recordKeyOffset, int keySize)
        {
            if (request[1] == 0)
            {
                list.Clear();
                return Reply(Status.Ok);
            }
            int recordSize = (request.Length - 2) / request[1];
            foreach (var record in Records(request, recordSize))
            {
                list.RemoveAll(stored => SameKey(stored, storedKeyOffset, record, recordKeyOffset, keySize));
            }
            return Reply(Status.Ok);
        }

        /// <summary>
        /// Request: code, operation (1 read, 2 write), slot, index:int16, subindex, length:int16, data.
        /// </summary>
        private byte[] RegisterSdo(byte[] request)
        {
            if (request.Length < 8)
            {
                return Reply(Status.InvalidSize);
            }
            this.pendingSdo = request.Skip(1).ToArray();
            return Reply(Status.Ok);
        }

        private byte[] ReadSdoResult()
        {
            if (this.pendingSdo == null)
            {
                return Reply(Status.NoSdoRequest);
            }
            var sdo = this.pendingSdo;
            this.pendingSdo = null;
            string key = BitConverter.ToString(sdo, 1, 4);
            int length = BitConverter.ToInt16(sdo, 5);
            if (sdo[0] == 2)
            {
                this.sdoObjects[key] = sdo.Skip(7).Take(length).ToArray();
                return Reply(Status.Ok);
            }
            return this.sdoObjects.TryGetValue(key, out var value) ? Reply(Status.Ok, value.Take(length)) : Reply(Status.SdoError);
        }

        private byte[] LoadCell(byte slot, Func<LoadCellState, LoadCellSettings, byte[]> service)
        {
            if (!this.options.LoadCells.TryGetValue(slot, out var settings))
            {
                return Reply(Status.NotSupported);
            }
            if (!this.loadCells.TryGetValue(slot, out var cell))
            {
                cell = this.loadCells[slot] = new LoadCellState();
            }
            return service(cell, settings);
        }

        private static IEnumerable<byte> CalibrationSettings(LoadCellSettings settings)
        {
            return BitConverter.GetBytes(settings.RatedCapacity)
                .Concat(new[] { settings.RatedOutput, settings.NumberOfLoadCells })
                .Concat(BitConverter.GetBytes(settings.MaximumCapacity))
                .Concat(new[] { settings.MinimumDivision, settings.DecimalPoint, settings.Unit });
        }

        /// <summary>
        /// The raw count the simulated load cell gives for a weight (service 0x73: code, slot, point, weight:uint32).
        /// </summary>
        private static int RawCount(LoadCellSettings settings, uint weight)
        {
            return (int)(settings.ZeroRawCount + (long)weight * settings.RawCountsPerWeightUnit);
        }

        /// <summary>
        /// A standby header takes control; with no redundant partner modelled, any other state has no standby header.
        /// </summary>
        private byte[] SwitchHeaderStatus()
        {
            if (this.headerStatus != Standby)
            {
                return Reply(Status.StandbyHeaderNotPresent);
            }
            this.headerStatus = Control;
            return Reply(Status.Ok);
        }

        #endregion
    }
}
