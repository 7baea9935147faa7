using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXRIFEN.CommComponent;
using IXRIFEN.MIO.DataControl;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.DataControl.Services;
using IXRIFEN.MIO.DataControlLogic;
using IXRIFEN.MIO.Infrastructure;
using MioDevice;
using Xunit;
using MemoryType = IXRIFEN.MIO.Infrastructure.MemoryType;

namespace IXRIFEN.MIO.Tests
{
    /// <summary>
    /// One OnlineOperationsService for all device tests: in hub mode the host binds this machine's adapter on the
    /// header's port, so only one link may be live at a time.
    /// </summary>
    public sealed class OnlineOperationsFixture
    {
        public OnlineOperationsFixture()
        {
            this.Service = new OnlineOperationsService(this.Log);
            // The service is pointed at HeaderDevice.DefaultEndPoint, the endpoint every test's
            // device starts on. The two must agree or no request reaches a device.
            this.Service.UpdateCommunicationModeOfHeader(CommunicationType.EthernetViaHub, HeaderDevice.DefaultEndPoint.Port, HeaderDevice.DefaultEndPoint.Address.ToString());
        }

        public LogMessageRepository Log { get; } = new LogMessageRepository();

        public IOnlineOperationsService Service { get; }
    }

    /// <summary>
    /// xUnit never runs tests of one collection side by side. It builds this fixture once and gives
    /// the same instance to every test class in the collection.
    /// </summary>
    [CollectionDefinition("Device")]
    public sealed class DeviceCollection : ICollectionFixture<OnlineOperationsFixture>
    {
    }

    /// <summary>
    /// The device jobs through IOnlineOperationsService against the stand-in header, started afresh for each test.
    /// </summary>
    [Collection("Device")]
    public sealed class OnlineOperationsTests : IDisposable
    {
        private const string OrderingCode = "M-EIP-H";
        private const byte LoadCellSlot = 1;

        private readonly IOnlineOperationsService service;
        private readonly LogMessageRepository log;
        private readonly HeaderDevice device;

        public OnlineOperationsTests(OnlineOperationsFixture fixture)
        {
            this.service = fixture.Service;
            this.log = fixture.Log;
            // The fixture's log outlives each test, so it is emptied here. Tests that count
            // messages or call Single() on the log need it to start empty.
            this.log.ClearMessageLog();
            // The assertions read these values back. VendorId 0x0502 reads "5.2", FieldBusId 5 is
            // the Int16 at offset 2 of the configuration info, and the load cell maps weight w to
            // raw count 1000 + 10 × w.
            this.device = new HeaderDevice(new HeaderDeviceOptions
            {
                OrderingCode = OrderingCode,
                VendorId = 0x0502,
                DeviceVersion = "1.2.3.4",
                HardwareVersion = "2.0.0.1",
                FirmwareVersion = "3.1.0.0",
                Modules = { new ScannedModule { OrderingCode = "M-DI16" }, new ScannedModule { OrderingCode = "M-LC1", Version = "1.2.0.0" } },
                HeaderSlotNumber = 131,
                HeaderStatus = (short)HeaderStatus.Stand_By,
                FieldBusId = 5,
                LoadCells = { [LoadCellSlot] = new LoadCellSettings { RatedCapacity = 500, NumberOfLoadCells = 4, ZeroRawCount = 1000, RawCountsPerWeightUnit = 10 } }
            });
            // xUnit builds this class anew for every test and disposes it afterwards, so each test
            // starts its own device on the same endpoint.
            this.device.Start(HeaderDevice.DefaultEndPoint);
        }

        public void Dispose() => this.device.Dispose();

        [Fact]
        public async Task HeaderInfoIsReadFromTheHeader()
        {
            var info = await this.service.RequestHeaderInfoService();

            // The ordering code comes back padded with NUL characters, which are stripped before
            // comparing.
            Assert.Equal(OrderingCode, info.HeaderOrderingCode.Replace("\0", string.Empty));
            // High byte, then low byte: 0x0502 reads "5.2".
            Assert.Equal("5.2", info.HeaderVendorId);
            Assert.Equal("1.2.3.4", info.DeviceVersion);
            Assert.Equal("2.0.0.1", info.HardwareVersion);
            Assert.Equal("3.1.0.0", info.FirmwareVersion);
        }

        [Fact]
        public async Task ConnectWithTheConfiguredHeaderReportsAnInvalidConfigurationAndConnectsAgainWhenAlreadyConnected()
        {
            var first = await this.service.ConnectService(OrderingCode, "1.0.0.0");
            // A second connect while already connected still reports success in Item1.
            var again = await this.service.ConnectService(OrderingCode, "1.0.0.0");

            Assert.True(first.Item1);
            Assert.True(first.Item2);
            Assert.True(again.Item1);
        }

        [Fact]
        public async Task ConnectIsRefusedForAnotherOrderingCodeOrANewerConfiguredVersion()
        {
            var otherHeader = await this.service.ConnectService("M-PN-H", "1.0.0.0");
            var newerVersion = await this.service.ConnectService(OrderingCode, "2.0.0.0");

            // Each refused connect logs exactly one message, in call order. The ordering code
            // mismatch comes first, then the newer configured version.
            Assert.False(otherHeader.Item1);
            Assert.False(newerVersion.Item1);
            var messages = this.log.GetMessageLogList().Select(m => m.MessageText).ToList();
            Assert.Equal(2, messages.Count);
            Assert.StartsWith("The configured header", messages[0]);
            Assert.StartsWith("Target Header is different", messages[1]);
        }

        [Fact]
        public async Task DisconnectSucceedsAndCountsAnAlreadyDisconnectedHeaderAsDisconnected()
        {
            await this.service.ConnectService(OrderingCode, "1.0.0.0");

            Assert.True(await this.service.DisconnectService());
            // Disconnecting a header that is already disconnected still returns true.
            Assert.True(await this.service.DisconnectService());
        }

        [Fact]
        public async Task ResetHeaderSucceeds()
        {
            Assert.True(await this.service.ResetHeaderService());
        }

        [Fact]
        public async Task ADownloadedConfigurationIsVerifiedAndUploadedWithoutItsTrailer()
        {
            byte[] image = ConfigurationImage(3000);
            var progress = (0, 0);

            Assert.True(await this.service.StartConfigurationDataDownloadService());
            // Two zero bytes mean success. The callback gets bytes sent and percent, ending at all
            // 3000 bytes and 100.
            Assert.Equal(new byte[2], this.service.DownloadConfigurationDataService(image, (sent, percent) => progress = (sent, percent), CancellationToken.None));
            Assert.Equal((3000, 100), progress);
            Assert.True(await this.service.VerifyConfigurationDataServiceAsync());

            // The declared size leaves out the 2-byte trailer: 2998 here.
            int fileSize = await this.service.StartUploadConfigurationDataServiceAsync();
            byte[] uploaded = await this.service.UploadConfigurationDataServiceAsync(fileSize, null, CancellationToken.None);

            // As MainViewModel.UploadConfigurationForVerification compares it: the declared size, the image less its trailer.
            Assert.Equal(image.Length - 2, fileSize);
            Assert.Equal(image.Take(image.Length - 2), uploaded);
        }

        [Fact]
        public async Task WrittenMemoryIsReadBackAndABadOffsetIsLogged()
        {
            var data = new byte[] { 0x12, 0x34, 0x56, 0x78 };

            // An empty reply means the write was accepted.
            Assert.Empty(this.service.WriteMemoryService(MemoryType.Output_Word_Data_QW, 8, (short)data.Length, data));
            Assert.Equal(data, await this.service.ReadMemoryServiceAsync(MemoryType.Output_Word_Data_QW, 8, (short)data.Length));

            // An offset of 1 << 20 (1,048,576) is refused. The read returns an empty array and
            // logs one message.
            Assert.Empty(await this.service.ReadMemoryServiceAsync(MemoryType.Output_Word_Data_QW, 1 << 20, 2));
            Assert.Equal("Invalid Memory Offset", this.log.GetMessageLogList().Single().MessageText);
        }

        [Fact]
        public async Task ForcedOutputsAreWrittenListedAndClearedOneByOne()
        {
            // 14-byte records as Compiler.PrepareForceValueList and PrepareClearForceOutputValueList build them:
            // force type, offset, size, value, mask.
            byte[] first = ForceRecord(ForceType.OUTPUT_FORCE, 0, 1, 1, 1);
            // Each record is 1 + 4 + 1 + 4 + 4 = 14 bytes: type, offset, size, value, mask.
            byte[] second = ForceRecord(ForceType.OUTPUT_FORCE, 2, 2, 0x1234, 0xFFFF);
            // A clear record names the output by type and offset, with size, value and mask at
            // zero.
            byte[] clearFirst = ForceRecord(ForceType.OUTPUT_FORCE, 0, 0, 0, 0);

            // A count of 0 with no records starts the test from an empty list.
            Assert.True(await this.service.ClearForcedOutputListService(0, new byte[0]));
            Assert.True(await this.service.WriteForcedOutputListService(2, first.Concat(second).ToArray()));
            // The list is a count byte followed by the records in the order written.
            Assert.Equal(new byte[] { 2 }.Concat(first).Concat(second), await this.service.GetForcedOutputListServiceAsync());

            Assert.True(await this.service.ClearForcedOutputListService(1, clearFirst));
            // Clearing offset 0 leaves a count of 1 and only the record at offset 2.
            Assert.Equal(new byte[] { 1 }.Concat(second), await this.service.GetForcedOutputListServiceAsync());
        }

        [Fact]
        public async Task OnlineParametersAreWrittenReportedListedAndCleared()
        {
            // As Compiler's PrepareOnlineEditedParametersList (module, then module, subindex, index; size, value),
            // PrepareOnlineEditedParametersStatusServiceDataList and PrepareClearParameterList build them.
            byte[] key = { 2, 1, 0x10, 0x20 };
            // The record is 10 bytes: a leading 2, the 4-byte key, size 2, then the Int32 12 as 4
            // bytes.
            byte[] parameter = new byte[] { 2 }.Concat(key).Concat(new byte[] { 2 }).Concat(BitConverter.GetBytes(12)).ToArray();

            Assert.True(await this.service.ClearOnlineWriteParameterListService(0, new byte[0]));
            Assert.True(await this.service.WriteParametersServiceAsync(1, parameter));
            // The status query takes the leading byte plus the key. The one parameter written
            // reports status 4.
            Assert.Equal(new byte[] { 4 }, await this.service.GetParameterWriteStatusService(1, new byte[] { 2 }.Concat(key).ToArray()));
            // The list is a count byte, then each record followed by its status byte.
            Assert.Equal(new byte[] { 1 }.Concat(parameter).Concat(new byte[] { 4 }), await this.service.GetOnlineWriteParameterListServiceAsync());

            // Clearing names the parameter by the 4-byte key alone, without the leading byte.
            Assert.True(await this.service.ClearOnlineWriteParameterListService(1, key));
            Assert.Equal(new byte[] { 0 }, await this.service.GetOnlineWriteParameterListServiceAsync());
        }

        [Fact]
        public async Task OutputTestModeIsEnabledAndReportedOnConnect()
        {
            Assert.True(await this.service.EnableDisableOutputTestService(true));
            // Item3 of the connect result reflects the output test mode enabled just before.
            Assert.True((await this.service.ConnectService(OrderingCode, "1.0.0.0")).Item3);
        }

        [Fact]
        public async Task ScanListsTheHeaderAndItsModules()
        {
            byte[] result = await this.service.ScanIOModulesService();

            // ScanIOModuleViewModel's layout: status, count, then 22-byte records of ordering code and version.
            Assert.Equal(new byte[] { 0, 0, 3 }, result.Take(3));
            // Record 0 is the header. Record 1 at offset 3 + 22 is M-DI16, with its ordering code
            // NUL-padded within 17 bytes.
            Assert.Equal("M-DI16", Encoding.UTF8.GetString(result.Skip(3 + 22).Take(17).TakeWhile(b => b != 0).ToArray()));
            // The version of record 2 (M-LC1) is the 4 bytes after its 17-byte ordering code.
            byte[] version = result.Skip(3 + 2 * 22 + 17).Take(4).ToArray();
            Assert.Equal("1.2.0.0", Decompiler.VersionJoiner(version[0], version[1], version[2], version[3]));
        }

        [Fact]
        public async Task HeaderSlotPositionGivesSlotAndStatus()
        {
            byte[] position = await this.service.ReadHeaderSlotPosition();

            // Slot number, then status, each an Int16.
            Assert.Equal(131, BitConverter.ToInt16(position, 0));
            Assert.Equal(HeaderStatus.Stand_By, (HeaderStatus)BitConverter.ToInt16(position, 2));
        }

        [Fact]
        public async Task AStandbyHeaderSwitchesToControl()
        {
            // A standby header answers with two zero bytes and reads back as Control afterwards.
            Assert.Equal(new byte[2], await this.service.SwitchHeaderStatus());
            Assert.Equal(HeaderStatus.Control, (HeaderStatus)BitConverter.ToInt16(await this.service.ReadHeaderSlotPosition(), 2));
        }

        [Fact]
        public async Task AnSdoWriteIsReadBackThroughRegisterAndResult()
        {
            byte[] value = { 0x34, 0x12 };

            Assert.Equal(new byte[2], await this.service.ExecuteRegisterSDORequestServiceAsync(SDOOperation.Write, Compiler.PrepareSDOServiceDataList(1, 0x2000, 1, value.Length, value)));
            // Item1 "0000" is the result of the registered write.
            Assert.Equal("0000", (await this.service.ExecuteReadSDORequestResultServiceAsync(new byte[0])).Item1);

            await this.service.ExecuteRegisterSDORequestServiceAsync(SDOOperation.Read, Compiler.PrepareSDOServiceDataList(1, 0x2000, 1, value.Length, null));
            var read = await this.service.ExecuteReadSDORequestResultServiceAsync(new byte[0]);
            Assert.Equal("0000", read.Item1);
            // The read result holds 2 bytes before the value written earlier.
            Assert.Equal(value, read.Item2.Skip(2));
        }

        [Fact]
        public async Task ALoadCellIsCalibratedAndItsCalibrationDataReadBack()
        {
            byte[] settings = await this.service.ExecuteReadCalibrationSettingsServiceAsync(LoadCellSlot);
            // RatedCapacity 500 is a UInt32 after the first 2 bytes. NumberOfLoadCells 4 is the
            // byte 5 places further on.
            Assert.Equal(500u, BitConverter.ToUInt32(settings, 2));
            Assert.Equal(4, settings[2 + 5]);

            Assert.Equal(new byte[2], await this.service.ExecuteSwitchOrExitCalibrationModeServiceAsync(1, LoadCellSlot));
            Assert.Equal(new byte[2], await this.service.ExecuteSetCalibrationMethodServiceAsync(LoadCellSlot, 1));
            // The recorded raw count is an Int32 after the first 2 bytes.
            int zeroRawCount = BitConverter.ToInt32(await this.service.ExecuteRecordCalibrationPointServiceAsync(0, LoadCellSlot, 1), 2);
            int spanRawCount = BitConverter.ToInt32(await this.service.ExecuteRecordCalibrationPointServiceAsync(200, LoadCellSlot, 2), 2);
            // With ZeroRawCount 1000 and 10 counts per unit, weight 0 gives 1000 and weight 200
            // gives 1000 + 200 × 10 = 3000.
            Assert.Equal((1000, 3000), (zeroRawCount, spanRawCount));

            Assert.Equal(new byte[2], await this.service.ExecuteSaveCalibrationServiceAsync(LoadCellSlot, 1, 0, zeroRawCount, 200, spanRawCount, 0, 0));
            byte[] data = await this.service.ExecuteReadCalibrationDataServiceAsync(LoadCellSlot, 1);

            // The 27-byte layout LoadCellFactoryCalibrationViewModel reads.
            Assert.Equal(27, data.Length);
            // Zero raw count at offset 7, span weight at 11, span raw count at 15.
            Assert.Equal(1000, BitConverter.ToInt32(data, 7));
            Assert.Equal(200u, BitConverter.ToUInt32(data, 11));
            Assert.Equal(3000, BitConverter.ToInt32(data, 15));
        }

        [Fact]
        public async Task ConfigurationInfoGivesTheFieldBusOfTheStoredConfiguration()
        {
            await this.service.StartConfigurationDataDownloadService();
            // A null progress callback is accepted.
            this.service.DownloadConfigurationDataService(ConfigurationImage(100), null, CancellationToken.None);

            byte[] info = await this.service.RequestConfigurationInfoServiceAsync(5);

            Assert.Equal(new byte[2], info.Take(2));
            // The Int16 at offset 2 is 5, the FieldBusId given in the device options.
            Assert.Equal(5, BitConverter.ToInt16(info, 2));
        }

        [Fact]
        public async Task AHeaderBusyOverEthernetRefusesTheConnect()
        {
            // With this set, the connect throws instead of returning a refusal.
            this.device.BusyOverEthernet = true;

            await Assert.ThrowsAsync<HeaderISConnectedToAnotherInstanceViaEthernetException>(() => this.service.ConnectService(OrderingCode, "1.0.0.0"));
        }

        /// <summary>
        /// An image laid out as 004's compiler writes it: a 26-byte file header that declares the size without the
        /// trailer at bytes 14 to 17 and whose byte 22 makes the sum of all bytes but the trailer a multiple of 256,
        /// the body, and the 2-byte trailer.
        /// </summary>
        private static byte[] ConfigurationImage(int length)
        {
            // Bytes 22 to 25 are zeroed and the size is written before the checksum byte is worked
            // out, since all of them are summed. Length must be at least 26 for these writes.
            byte[] image = Enumerable.Range(0, length).Select(i => (byte)(i % 251)).ToArray();
            image[22] = image[23] = image[24] = image[25] = 0;
            BitConverter.GetBytes(length - 2).CopyTo(image, 14);
            // The trailer is written before byte 22 is worked out but is left out of the sum.
            image[length - 2] = 0x5A;
            image[length - 1] = 0xA5;
            // Byte 22 is still 0 when summed. If the sum % 256 is 10 it becomes 246; if it is 0,
            // 256 casts to byte 0, which keeps the sum a multiple of 256.
            image[22] = (byte)(256 - image.Take(length - 2).Sum(b => b) % 256);
            return image;
        }

        private static byte[] ForceRecord(ForceType type, int offset, byte size, int value, int mask)
        {
            // BitConverter writes in the machine's byte order.
            return new[] { (byte)type }.Concat(BitConverter.GetBytes(offset)).Concat(new[] { size })
                .Concat(BitConverter.GetBytes(value)).Concat(BitConverter.GetBytes(mask)).ToArray();
        }
    }
}
