/*
 * Turns raw byte buffers, either a configuration image or data read back from a device, into model
 * objects: a header with memory areas, parameters, channels and I/O modules, lists of
 * online-written parameters and force values, and slot diagnostic and error-code rows.
 * CreateProjectFromConfiguration walks the configuration image with a running byte cursor and
 * hands that cursor to BuildIOModuleFromConfiguration, which continues the same walk for each
 * module record. The Compare methods each check one property of an image (start tag, size field,
 * checksum, trailing signature) on their own, so callers choose which to run before parsing. The
 * diagnostic and error-code methods cut a buffer into fixed-size per-slot blocks whose order
 * depends on whether the header is a BaseRackModel. Multi-byte integers are read with
 * BitConverter, directly or through ByteArrayToInt, so byte order follows the running machine,
 * which is little-endian on common platforms.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.Infrastructure;

namespace IXRIFEN.MIO.DataControl
{
    /// <summary>
    /// Decompiler class to handle Binary Data to Process Data
    /// </summary>
    public class Decompiler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Decompiler"/> class.
        /// </summary>
        public Decompiler() { }

        #region Read Parameter Specific Methods

        /// <summary>
        /// Create Project from configuration
        /// </summary>
        /// <param name="configData">configuration Data</param>
        /// <param name="FieldBusId">The Field Bus Id.</param>
        /// <returns>
        /// The header model built from the configuration.
        /// </returns>
        public static HeaderModel CreateProjectFromConfiguration(byte[] configData, int FieldBusId)
        {
            // Reads past the end of configData do not throw here: Skip and Take simply return
            // fewer bytes, and ByteArrayToInt pads them with zeros, so a truncated image yields
            // zero fields rather than an error. Only steps that need a minimum length, such as a
            // REAL value or an unknown channel data type, throw, and the catch passes those
            // exceptions on unchanged.
            try
            {
                Header header = new Header(false);
                header.FieldBusId = FieldBusId;
                ByteArrayToString(configData.Skip(26).Take(1).ToArray());
                // The header fields sit at fixed absolute offsets: ordering code 27..42, user name
                // 44..76, position 77..78, module type 79..80, version bytes 81..84, device driver
                // 85, slot 86..89 and structure flag 90. Each equals byte 26 plus the relative
                // offset BuildIOModuleFromConfiguration uses for the same field in a module
                // record, so the two parsers must change together.
                header.OrderingCode = ByteArrayToString(configData.Skip(27).Take(16).ToArray());
                // ByteArrayToString drops every NUL byte, so a 33-byte name padded with zeros
                // comes back at its true length, but a NUL inside the text is removed as well
                // rather than ending it.
                header.UserName = ByteArrayToString(configData.Skip(44).Take(33).ToArray());
                // Position is a 2-byte field padded to four bytes by ByteArrayToInt, so bytes
                // 0x05, 0x00 give 5 on a little-endian machine.
                header.Position = Convert.ToInt32(ByteArrayToInt(configData.Skip(77).Take(2).ToArray()));
                header.ModuleType = ByteArrayToInt(configData.Skip(79).Take(2).ToArray());
                int major = ByteArrayToInt(configData.Skip(81).Take(1).ToArray());
                int minor = ByteArrayToInt(configData.Skip(82).Take(1).ToArray());
                int patch = ByteArrayToInt(configData.Skip(83).Take(1).ToArray());
                int build = ByteArrayToInt(configData.Skip(84).Take(1).ToArray());
                header.VersionInfo = VersionJoiner(major, minor, patch, build);
                int deviceNo = ByteArrayToInt(configData.Skip(85).Take(1).ToArray());
                header.DeviceDriverUsed = deviceNo;

                // Slot number is a full 4-byte field, unlike the 1-byte device driver number
                // before it; bytes 2, 0, 0, 0 give slot 2.
                int slotNo = ByteArrayToInt(configData.Skip(86).Take(4).ToArray());
                header.SlotNo = slotNo;
                int headerStructure = ByteArrayToInt(configData.Skip(90).Take(1).ToArray());
                header.ModuleDefinedWithStructure = headerStructure;

                // Definition of the area in global memory that enables CPU modules to access the input bit information
                header.DeviceMemoryInfo = new List<DeviceMemoryType>();
                var inputBitData = new DeviceMemoryType();
                var inputWordData = new DeviceMemoryType();
                var outputBitData = new DeviceMemoryType();
                var outputWordData = new DeviceMemoryType();
                var statusData = new DeviceMemoryType();
                // Each memory area is a pair of 4-byte values, offset then size, laid out back to
                // back from byte 91: input bits at 91/95, input words at 99/103, output bits at
                // 107/111, output words at 115/119.
                var inputBitdataoffset = ByteArrayToInt(configData.Skip(91).Take(4).ToArray());
                inputBitData.Offset = inputBitdataoffset;
                var inputBitdatasize = ByteArrayToInt(configData.Skip(95).Take(4).ToArray());
                inputBitData.Size = inputBitdatasize;
                inputBitData.Name = "Input Bit data (IX)";
                var inputworddataoffset = ByteArrayToInt(configData.Skip(99).Take(4).ToArray());
                inputWordData.Offset = inputworddataoffset;
                var inputworddatasize = ByteArrayToInt(configData.Skip(103).Take(4).ToArray());
                inputWordData.Size = inputworddatasize;
                inputWordData.Name = "Input word data (IW)";
                var outputbitdataoffset = ByteArrayToInt(configData.Skip(107).Take(4).ToArray());
                outputBitData.Offset = outputbitdataoffset;
                var outputbitdatasize = ByteArrayToInt(configData.Skip(111).Take(4).ToArray());
                outputBitData.Size = outputbitdatasize;
                outputBitData.Name = "Output Bit data (QX)";
                var outputworddataoffset = ByteArrayToInt(configData.Skip(115).Take(4).ToArray());
                outputWordData.Offset = outputworddataoffset;
                var outputworddatasize = ByteArrayToInt(configData.Skip(119).Take(4).ToArray());
                outputWordData.Size = outputworddatasize;
                outputWordData.Name = "Output word data (QW)";
                // The status area starts at 125, not 123. In a module record the matching
                // position, record start plus 97, holds the 0xAAAA marker that
                // BuildIOModuleFromConfiguration checks; this parse reads nothing there. The
                // status size is only two bytes wide (129..130), so the parameter count follows
                // directly at 131.
                var statusdataoffset = ByteArrayToInt(configData.Skip(125).Take(4).ToArray());
                statusData.Offset = statusdataoffset;
                var statusdatasize = ByteArrayToInt(configData.Skip(129).Take(2).ToArray());
                statusData.Size = statusdatasize;
                statusData.Name = "Status Bytes (SB)";
                // The list order IX, IW, QX, QW, SB is fixed by these calls, and
                // BuildIOModuleFromConfiguration adds module areas in the same order.
                header.DeviceMemoryInfo.Add(inputBitData);
                header.DeviceMemoryInfo.Add(inputWordData);
                header.DeviceMemoryInfo.Add(outputBitData);
                header.DeviceMemoryInfo.Add(outputWordData);
                header.DeviceMemoryInfo.Add(statusData);

                // Parameter Section of Config File.
                int noOfParameterConfiguration = ByteArrayToInt(configData.Skip(131).Take(2).ToArray());
                // A parameter record is 13 fixed bytes followed by Size bytes of value, so records
                // vary in length and must be walked in sequence; the cursor starts right after the
                // 2-byte count at 131..132.
                int sizeOfParameterInBytes = 13;
                int startIndexForParameters = 133;
                header.Parameters = new List<Parameter>();

                // With zero parameters the cursor stays at 133, where the channel section header
                // then begins.
                for (int i = 0; i < noOfParameterConfiguration; i++)
                {
                    Parameter parameter = new Parameter();
                    // Offsets are relative to the record start: +0 is not read, +1 is the
                    // sub-index, +2..+3 the index, +4..+5 the number, +6 the access byte, +7..+8
                    // the data type code, +9..+12 the value size, and the value begins at +13. The
                    // sub-index therefore comes before the index in the bytes even though it is
                    // read second.
                    var index = ByteArrayToInt(configData.Skip(startIndexForParameters + 2).Take(2).ToArray());
                    parameter.Index = index;
                    var subIndex = ByteArrayToInt(configData.Skip(startIndexForParameters + 1).Take(1).ToArray());
                    // The sub-index comes from a single byte, so it is 0..255 and the conversion
                    // to UInt16 cannot fail.
                    parameter.SubIndex = Convert.ToUInt16(subIndex);
                    var number = ByteArrayToInt(configData.Skip(startIndexForParameters + 4).Take(2).ToArray());
                    parameter.Number = number;
                    var access = ByteArrayToInt(configData.Skip(startIndexForParameters + 6).Take(1).ToArray());
                    parameter.Access = access;
                    var datatype = ByteArrayToInt(configData.Skip(startIndexForParameters + 7).Take(2).ToArray());
                    // Codes not listed here, such as 1, leave DataType unassigned instead of
                    // throwing, which is why the value switch below uses a null-conditional
                    // ToUpper. BuildIOModuleFromConfiguration throws on the same codes.
                    switch (datatype)
                    {
                        case 0: parameter.DataType = ChannelAndParameterDataType.BOOL.ToString(); break;
                        case 2: parameter.DataType = ChannelAndParameterDataType.BYTE.ToString(); break;
                        case 3: parameter.DataType = ChannelAndParameterDataType.INT.ToString(); break;
                        case 4: parameter.DataType = ChannelAndParameterDataType.WORD.ToString(); break;
                        case 5: parameter.DataType = ChannelAndParameterDataType.DINT.ToString(); break;
                        case 6: parameter.DataType = ChannelAndParameterDataType.DWORD.ToString(); break;
                        case 7: parameter.DataType = ChannelAndParameterDataType.REAL.ToString(); break;
                        case 8: parameter.DataType = ChannelAndParameterDataType.STRING.ToString(); break;
                        case 9: parameter.DataType = ChannelAndParameterDataType.BYTEARRAY.ToString(); break;
                        // 258 is the only multi-element code accepted for parameters; channels
                        // accept 260 instead and reject 258.
                        case 258: parameter.DataType = ChannelAndParameterDataType.ARRAY_OF_BYTE.ToString(); break;
                    }

                    // Size controls both how many value bytes are taken and how far the cursor
                    // moves, so a wrong size shifts every later record, the channel section and
                    // all modules.
                    var size = ByteArrayToInt(configData.Skip(startIndexForParameters + 9).Take(4).ToArray());
                    parameter.Size = size;
                    byte[] valueByte = new byte[10];
                    // Index 0x1100 with sub-index 5, 6 or 8 is shown as four dotted bytes instead
                    // of a number.
                    if ((parameter.Index == 0x1100 && parameter.SubIndex == 0x5) || (parameter.Index == 0x1100 && parameter.SubIndex == 0x6) || (parameter.Index == 0x1100 && parameter.SubIndex == 0x8))
                    {
                        // The four bytes at +13..+16 are read whatever Size holds; the cursor
                        // below still advances by Size alone.
                        int octet1 = ByteArrayToInt(configData.Skip(startIndexForParameters + 13).Take(1).ToArray());
                        int octet2 = ByteArrayToInt(configData.Skip(startIndexForParameters + 14).Take(1).ToArray());
                        int octet3 = ByteArrayToInt(configData.Skip(startIndexForParameters + 15).Take(1).ToArray());
                        int octet4 = ByteArrayToInt(configData.Skip(startIndexForParameters + 16).Take(1).ToArray());

                        // An all-zero value is shown as three dots rather than as 0.0.0.0.
                        if (octet1 == 0 && octet2 == 0 && octet3 == 0 && octet4 == 0)
                        {
                            parameter.Value = "...";
                        }
                        else
                        {
                            // The bytes are printed last to first: stored bytes A, B, C, D appear
                            // as D.C.B.A.
                            parameter.Value = string.Format("{0}.{1}.{2}.{3}", octet4, octet3, octet2, octet1);
                        }
                    }
                    else
                    {
                        // The value is chosen by comparing upper-case DataType with these literal strings. A
                        // parameter whose DataType string matches none of them gets no Value, but
                        // its bytes are still skipped by the cursor update below.
                        switch (parameter.DataType?.ToUpper())
                        {
                            case "BOOL":
                                // Take(parameter.Size) copies exactly the value bytes, and
                                // ByteArrayToInt then uses at most the first four, zero-padding
                                // shorter ones. A 1-byte BOOL of 0x01 gives "1", and bytes past
                                // the fourth never affect the text.
                                valueByte = configData.Skip(startIndexForParameters + 13).Take(parameter.Size).ToArray();
                                parameter.Value = ByteArrayToInt(valueByte).ToString();
                                break;
                            case "BYTE":
                                valueByte = configData.Skip(startIndexForParameters + 13).Take(parameter.Size).ToArray();
                                parameter.Value = ByteArrayToInt(valueByte).ToString();
                                break;
                            case "WORD":
                                valueByte = configData.Skip(startIndexForParameters + 13).Take(parameter.Size).ToArray();
                                parameter.Value = ByteArrayToInt(valueByte).ToString();
                                break;
                            case "DWORD":
                                valueByte = configData.Skip(startIndexForParameters + 13).Take(parameter.Size).ToArray();
                                parameter.Value = ByteArrayToInt(valueByte).ToString();
                                break;
                            case "INT":
                                valueByte = configData.Skip(startIndexForParameters + 13).Take(parameter.Size).ToArray();
                                parameter.Value = ByteArrayToInt(valueByte).ToString();
                                break;
                            case "DINT":
                                valueByte = configData.Skip(startIndexForParameters + 13).Take(parameter.Size).ToArray();
                                parameter.Value = ByteArrayToInt(valueByte).ToString();
                                break;
                            case "REAL":
                                valueByte = configData.Skip(startIndexForParameters + 13).Take(parameter.Size).ToArray();
                                // BitConverter.ToSingle needs at least four bytes, so a REAL whose
                                // Size is below 4 throws here and ends the whole parse. valueByte
                                // has been replaced by the Take result, so the 10-byte array
                                // created above does not pad it.
                                parameter.Value = BitConverter.ToSingle(valueByte, 0).ToString();
                                break;
                            case "STRING":
                                valueByte = configData.Skip(startIndexForParameters + 13).Take(parameter.Size).ToArray();
                                // STRING and BYTEARRAY values go through ByteArrayToInt like the
                                // integer types, so the text is the decimal value of their first
                                // four bytes, not characters.
                                parameter.Value = ByteArrayToInt(valueByte).ToString();
                                break;
                            case "BYTEARRAY":
                                valueByte = configData.Skip(startIndexForParameters + 13).Take(parameter.Size).ToArray();
                                parameter.Value = ByteArrayToInt(valueByte).ToString();
                                break;
                            case "ARRAY_OF_BYTE":
                                valueByte = configData.Skip(startIndexForParameters + 13).Take(parameter.Size).ToArray();
                                // ByteArrayToArrayOfByte already returns text, splitting the value
                                // into numbers of one or two bytes by position.
                                parameter.Value = ByteArrayToArrayOfByte(valueByte).ToString();
                                break;

                        }
                    }

                    // Advancing by 13 plus Size lands on the next record; for example a WORD with
                    // Size 2 at 133 moves the cursor to 148.
                    startIndexForParameters += sizeOfParameterInBytes + parameter.Size;

                    header.Parameters.Add(parameter);
                }

                // After the parameters comes an 8-byte channel section header. Bytes +0..+3 are
                // not read, +4..+5 give the input channel count, and +6..+7 give a second count
                // that is passed on as the number of I/O modules.
                var noOfInputChannelConfiguration = ByteArrayToInt(configData.Skip(startIndexForParameters + 4).Take(2).ToArray());
                var noOfOutputChannelConfiguration = ByteArrayToInt(configData.Skip(startIndexForParameters + 6).Take(2).ToArray());
                // Skipping the 8-byte section header puts the cursor on the first 23-byte channel
                // record.
                startIndexForParameters += 8;
                int sizeOfChannelInBytes = 23;

                header.ProcessDataChannels = new List<Channel>();
                // Only the input-channel count drives this loop. Each record is a fixed 23 bytes:
                // +0 an entry byte (checked against "C" only in module records), +1..+4 id, +5..+6
                // not read, +7..+10 direction, +11..+12 data type, +13..+16 bit offset, +17..+20
                // word offset, +21..+22 not read.
                for (int i = 0; i < noOfInputChannelConfiguration; i++)
                {
                    Channel channel = new Channel();
                    ByteArrayToString(configData.Skip(startIndexForParameters).Take(1).ToArray());
                    var id = ByteArrayToInt(configData.Skip(startIndexForParameters + 1).Take(4).ToArray());
                    channel.Id = id;
                    var direction = ByteArrayToInt(configData.Skip(startIndexForParameters + 7).Take(4).ToArray());
                    channel.Direction = direction;
                    var datatype = ByteArrayToInt(configData.Skip(startIndexForParameters + 11).Take(2).ToArray());
                    // Channel codes differ from parameter codes: 260 maps to ARRAY_OF_WORD and 258
                    // is not accepted. Any unlisted code throws ArgumentNullException, which ends
                    // the whole parse, so no header is returned.
                    switch (datatype)
                    {
                        case 0: channel.DataType = ChannelAndParameterDataType.BOOL.ToString(); break;
                        case 2: channel.DataType = ChannelAndParameterDataType.BYTE.ToString(); break;
                        case 3: channel.DataType = ChannelAndParameterDataType.INT.ToString(); break;
                        case 4: channel.DataType = ChannelAndParameterDataType.WORD.ToString(); break;
                        case 5: channel.DataType = ChannelAndParameterDataType.DINT.ToString(); break;
                        case 6: channel.DataType = ChannelAndParameterDataType.DWORD.ToString(); break;
                        case 7: channel.DataType = ChannelAndParameterDataType.REAL.ToString(); break;
                        case 8: channel.DataType = ChannelAndParameterDataType.STRING.ToString(); break;
                        case 9: channel.DataType = ChannelAndParameterDataType.BYTEARRAY.ToString(); break;
                        case 260: channel.DataType = ChannelAndParameterDataType.ARRAY_OF_WORD.ToString(); break;
                        default:
                            throw new ArgumentNullException();

                    }

                    // Both the bit offset and the word offset are stored for every channel,
                    // whatever its data type.
                    var channelBitOffset = ByteArrayToInt(configData.Skip(startIndexForParameters + 13).Take(4).ToArray());
                    channel.ChannelBitOffset = channelBitOffset;
                    var channelWordOffset = ByteArrayToInt(configData.Skip(startIndexForParameters + 17).Take(4).ToArray());
                    channel.ChannelWordOffset = channelWordOffset;
                    // Because of the fixed 23-byte step, the cursor after n channels is the
                    // section start plus 8 plus 23n. With two channels and a section starting at
                    // 150 it ends at 204, which is where the first module record must begin.
                    startIndexForParameters += sizeOfChannelInBytes;
                    header.ProcessDataChannels.Add(channel);

                }
                // The module parse continues from the current cursor and fills header.IOModules in
                // place. It can return early without an error, so the header may end up with fewer
                // modules than the count says.
                BuildIOModuleFromConfiguration(header, configData, startIndexForParameters, noOfOutputChannelConfiguration);

                return new HeaderModel(header);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds the I/O module from configuration.
        /// </summary>
        /// <param name="header">The Header instance.</param>
        /// <param name="configData">The configuration data.</param>
        /// <param name="startIndexForModule">The start index for module.</param>
        /// <param name="noOfModulesConfigured">The no.of modules configured.</param>
        public static void BuildIOModuleFromConfiguration(Header header, byte[] configData, int startIndexForModule, int noOfModulesConfigured)
        {
            // Every module record is read relative to startIndexForModule, which moves through the
            // buffer. The catch only rethrows, and the two early returns below end the method
            // without an exception, leaving IOModules with the modules finished so far.
            try
            {
                // IOModules is replaced with a new list on every call, so calling this twice on
                // one header discards the modules from the first call.
                header.IOModules = new List<IOModule>();
                // A count of zero or less skips the loop and leaves the list empty.
                for (int j = 0; j < noOfModulesConfigured; j++)
                {
                    IOModule iOModule = new IOModule();
                    ByteArrayToString(configData.Skip(startIndexForModule).Take(1).ToArray());
                    // The module ordering code and user name use the same widths as the header
                    // fields, 16 and 33 bytes, with NULs removed; byte +17 between them is not
                    // read.
                    var orderCode = ByteArrayToString(configData.Skip(startIndexForModule + 1).Take(16).ToArray());
                    iOModule.OrderingCode = orderCode;
                    var username = ByteArrayToString(configData.Skip(startIndexForModule + 18).Take(33).ToArray());
                    iOModule.UserName = username;
                    // Position sits at +51..+52 of the record, before the base shift below.
                    var position = ByteArrayToInt(configData.Skip(startIndexForModule + 51).Take(2).ToArray());
                    iOModule.Position = Convert.ToInt32(position);
                    // The base moves forward by 33 here, so every later offset in this loop is
                    // relative to record start plus 33. Module type at +20 is absolute +53, the
                    // 0xAAAA marker at +64 is +97, and parameters start at +74, that is +107 from
                    // the record start.
                    startIndexForModule += 33;
                    var moduleType = ByteArrayToInt(configData.Skip(startIndexForModule + 20).Take(2).ToArray());
                    iOModule.ModuleType = moduleType;
                    int major = ByteArrayToInt(configData.Skip(startIndexForModule + 22).Take(1).ToArray());
                    int minor = ByteArrayToInt(configData.Skip(startIndexForModule + 23).Take(1).ToArray());
                    int patch = ByteArrayToInt(configData.Skip(startIndexForModule + 24).Take(1).ToArray());
                    int build = ByteArrayToInt(configData.Skip(startIndexForModule + 25).Take(1).ToArray());
                    iOModule.VersionInfo = VersionJoiner(major, minor, patch, build);
                    int deviceNo = ByteArrayToInt(configData.Skip(startIndexForModule + 26).Take(1).ToArray());
                    iOModule.DeviceDriverUsed = deviceNo;

                    // The slot number is four bytes and the structure flag one byte, at shifted
                    // +27 and +31, matching absolute 86 and 90 in the header.
                    int slotNo = ByteArrayToInt(configData.Skip(startIndexForModule + 27).Take(4).ToArray());
                    iOModule.SlotNo = slotNo;
                    int headerStructure = ByteArrayToInt(configData.Skip(startIndexForModule + 31).Take(1).ToArray());
                    iOModule.ModuleDefinedWithStructure = headerStructure;

                    // Definition of the area in global memory that enables CPU modules to access the input bit information
                    iOModule.DeviceMemoryInfo = new List<DeviceMemoryType>();
                    var inputBitData = new DeviceMemoryType();
                    var inputWordData = new DeviceMemoryType();
                    var outputBitData = new DeviceMemoryType();
                    var outputWordData = new DeviceMemoryType();
                    var statusData = new DeviceMemoryType();
                    // The memory area pairs follow the header layout: four 4-byte offset/size
                    // pairs from +32 to +63 relative to the shifted base.
                    var inputBitdataoffset = ByteArrayToInt(configData.Skip(startIndexForModule + 32).Take(4).ToArray());
                    inputBitData.Offset = inputBitdataoffset;
                    var inputBitdatasize = ByteArrayToInt(configData.Skip(startIndexForModule + 36).Take(4).ToArray());
                    inputBitData.Size = inputBitdatasize;
                    inputBitData.Name = "Input Bit data (IX)";
                    var inputworddataoffset = ByteArrayToInt(configData.Skip(startIndexForModule + 40).Take(4).ToArray());
                    inputWordData.Offset = inputworddataoffset;
                    var inputworddatasize = ByteArrayToInt(configData.Skip(startIndexForModule + 44).Take(4).ToArray());
                    inputWordData.Size = inputworddatasize;
                    inputWordData.Name = "Input word data (IW)";
                    var outputbitdataoffset = ByteArrayToInt(configData.Skip(startIndexForModule + 48).Take(4).ToArray());
                    outputBitData.Offset = outputbitdataoffset;
                    var outputbitdatasize = ByteArrayToInt(configData.Skip(startIndexForModule + 52).Take(4).ToArray());
                    outputBitData.Size = outputbitdatasize;
                    outputBitData.Name = "Output Bit data (QX)";
                    var outputworddataoffset = ByteArrayToInt(configData.Skip(startIndexForModule + 56).Take(4).ToArray());
                    outputWordData.Offset = outputworddataoffset;
                    var outputworddatasize = ByteArrayToInt(configData.Skip(startIndexForModule + 60).Take(4).ToArray());
                    outputWordData.Size = outputworddatasize;
                    outputWordData.Name = "Output word data (QW)";

                    // The two bytes before the status area must read 0xAAAA; both bytes are 0xAA,
                    // so byte order does not matter for this check.
                    var statusByteValidator = ByteArrayToInt(configData.Skip(startIndexForModule + 64).Take(2).ToArray());
                    // A mismatch returns from the whole method, not just this module: the current
                    // module is dropped, later modules are never read, and the caller receives no
                    // error.
                    if (statusByteValidator != 0xAAAA)
                        return;
                    var statusdataoffset = ByteArrayToInt(configData.Skip(startIndexForModule + 66).Take(4).ToArray());
                    statusData.Offset = statusdataoffset;
                    // The status size is two bytes wide, so the parameter count follows at +72.
                    var statusdatasize = ByteArrayToInt(configData.Skip(startIndexForModule + 70).Take(2).ToArray());
                    statusData.Size = statusdatasize;
                    statusData.Name = "Status Bytes (SB)";
                    iOModule.DeviceMemoryInfo.Add(inputBitData);
                    iOModule.DeviceMemoryInfo.Add(inputWordData);
                    iOModule.DeviceMemoryInfo.Add(outputBitData);
                    iOModule.DeviceMemoryInfo.Add(outputWordData);
                    iOModule.DeviceMemoryInfo.Add(statusData);
                    // Parameter Section of Config File.
                    int noOfParameterConfiguration = ByteArrayToInt(configData.Skip(startIndexForModule + 72).Take(2).ToArray());
                    int sizeOfParameterInBytes = 13;
                    int startIndexForParameters = startIndexForModule + 74;
                    iOModule.Parameters = new List<Parameter>();

                    for (int i = 0; i < noOfParameterConfiguration; i++)
                    {
                        Parameter parameter = new Parameter();
                        var index = ByteArrayToInt(configData.Skip(startIndexForParameters + 2).Take(2).ToArray());
                        parameter.Index = index;
                        var subIndex = ByteArrayToInt(configData.Skip(startIndexForParameters + 1).Take(1).ToArray());
                        parameter.SubIndex = Convert.ToUInt16(subIndex);
                        var number = ByteArrayToInt(configData.Skip(startIndexForParameters + 4).Take(2).ToArray());
                        parameter.Number = number;
                        var access = ByteArrayToInt(configData.Skip(startIndexForParameters + 6).Take(1).ToArray());
                        parameter.Access = access;
                        var datatype = ByteArrayToInt(configData.Skip(startIndexForParameters + 7).Take(2).ToArray());
                        // Unlike the header parse, an unlisted code throws ArgumentNullException
                        // here, so one bad parameter ends the whole module parse and the exception
                        // reaches the caller.
                        switch (datatype)
                        {
                            case 0: parameter.DataType = ChannelAndParameterDataType.BOOL.ToString(); break;
                            case 2: parameter.DataType = ChannelAndParameterDataType.BYTE.ToString(); break;
                            case 3: parameter.DataType = ChannelAndParameterDataType.INT.ToString(); break;
                            case 4: parameter.DataType = ChannelAndParameterDataType.WORD.ToString(); break;
                            case 5: parameter.DataType = ChannelAndParameterDataType.DINT.ToString(); break;
                            case 6: parameter.DataType = ChannelAndParameterDataType.DWORD.ToString(); break;
                            case 7: parameter.DataType = ChannelAndParameterDataType.REAL.ToString(); break;
                            case 8: parameter.DataType = ChannelAndParameterDataType.STRING.ToString(); break;
                            case 9: parameter.DataType = ChannelAndParameterDataType.BYTEARRAY.ToString(); break;
                            case 258: parameter.DataType = ChannelAndParameterDataType.ARRAY_OF_BYTE.ToString(); break;
                            default:
                                throw new ArgumentNullException();

                        }

                        var size = ByteArrayToInt(configData.Skip(startIndexForParameters + 9).Take(4).ToArray());
                        parameter.Size = size;
                        // There is no special case for index 0x1100 here, so those parameters in a
                        // module are read as ordinary numbers.
                        byte[] valueByte = new byte[10];
                        // DataType is always set by the switch above, so ToUpper here never sees
                        // null.
                        switch (parameter.DataType.ToUpper())
                        {
                            case "BOOL":
                                valueByte = configData.Skip(startIndexForParameters + 13).Take(parameter.Size).ToArray();
                                parameter.Value = ByteArrayToInt(valueByte).ToString();
                                break;
                            case "BYTE":
                                valueByte = configData.Skip(startIndexForParameters + 13).Take(parameter.Size).ToArray();
                                parameter.Value = ByteArrayToInt(valueByte).ToString();
                                break;
                            case "WORD":
                                valueByte = configData.Skip(startIndexForParameters + 13).Take(parameter.Size).ToArray();
                                parameter.Value = ByteArrayToInt(valueByte).ToString();
                                break;
                            case "DWORD":
                                valueByte = configData.Skip(startIndexForParameters + 13).Take(parameter.Size).ToArray();
                                parameter.Value = ByteArrayToInt(valueByte).ToString();
                                break;
                            case "INT":
                                valueByte = configData.Skip(startIndexForParameters + 13).Take(parameter.Size).ToArray();
                                parameter.Value = ByteArrayToInt(valueByte).ToString();
                                break;
                            case "DINT":
                                valueByte = configData.Skip(startIndexForParameters + 13).Take(parameter.Size).ToArray();
                                parameter.Value = ByteArrayToInt(valueByte).ToString();
                                break;
                            case "REAL":
                                valueByte = configData.Skip(startIndexForParameters + 13).Take(parameter.Size).ToArray();
                                // As in the header parse, a REAL needs at least four value bytes
                                // or ToSingle throws.
                                parameter.Value = BitConverter.ToSingle(valueByte, 0).ToString();
                                break;
                            case "STRING":
                                valueByte = configData.Skip(startIndexForParameters + 13).Take(parameter.Size).ToArray();
                                parameter.Value = ByteArrayToInt(valueByte).ToString();
                                break;
                            case "BYTEARRAY":
                                valueByte = configData.Skip(startIndexForParameters + 13).Take(parameter.Size).ToArray();
                                parameter.Value = ByteArrayToInt(valueByte).ToString();
                                break;
                            case "ARRAY_OF_BYTE":
                                valueByte = configData.Skip(startIndexForParameters + 13).Take(parameter.Size).ToArray();
                                parameter.Value = ByteArrayToArrayOfByte(valueByte).ToString();
                                break;
                            default:
                                throw new ArgumentNullException();

                        }

                        // Same advance as the header: 13 fixed bytes plus Size.
                        startIndexForParameters += sizeOfParameterInBytes + parameter.Size;

                        iOModule.Parameters.Add(parameter);
                    }

                    // The module's channel section header is laid out like the header's: counts at
                    // +4 and +6 of an 8-byte block, which the cursor then skips.
                    var noOfInputChannelConfiguration = ByteArrayToInt(configData.Skip(startIndexForParameters + 4).Take(2).ToArray());
                    var noOfOutputChannelConfiguration = ByteArrayToInt(configData.Skip(startIndexForParameters + 6).Take(2).ToArray());

                    startIndexForParameters += 8;
                    int sizeOfChannelInBytes = 23;

                    iOModule.ProcessDataChannels = new List<Channel>();
                    for (int i = 0; i < noOfInputChannelConfiguration; i++)
                    {
                        Channel channel = new Channel();
                        // Each module channel record must begin with the ASCII letter C. Because
                        // NULs are stripped, a zero byte reads as an empty string and fails too.
                        var entry = ByteArrayToString(configData.Skip(startIndexForParameters).Take(1).ToArray());
                        // Failing this check returns from the whole method, dropping this module
                        // and all later ones without an error.
                        if (entry != "C")
                            return;
                        var id = ByteArrayToInt(configData.Skip(startIndexForParameters + 1).Take(4).ToArray());
                        channel.Id = id;
                        var direction = ByteArrayToInt(configData.Skip(startIndexForParameters + 7).Take(4).ToArray());
                        channel.Direction = direction;
                        var datatype = ByteArrayToInt(configData.Skip(startIndexForParameters + 11).Take(2).ToArray());
                        // Same channel codes as in the header: 260 is ARRAY_OF_WORD, and anything
                        // unlisted throws.
                        switch (datatype)
                        {
                            case 0: channel.DataType = ChannelAndParameterDataType.BOOL.ToString(); break;
                            case 2: channel.DataType = ChannelAndParameterDataType.BYTE.ToString(); break;
                            case 3: channel.DataType = ChannelAndParameterDataType.INT.ToString(); break;
                            case 4: channel.DataType = ChannelAndParameterDataType.WORD.ToString(); break;
                            case 5: channel.DataType = ChannelAndParameterDataType.DINT.ToString(); break;
                            case 6: channel.DataType = ChannelAndParameterDataType.DWORD.ToString(); break;
                            case 7: channel.DataType = ChannelAndParameterDataType.REAL.ToString(); break;
                            case 8: channel.DataType = ChannelAndParameterDataType.STRING.ToString(); break;
                            case 9: channel.DataType = ChannelAndParameterDataType.BYTEARRAY.ToString(); break;
                            case 260: channel.DataType = ChannelAndParameterDataType.ARRAY_OF_WORD.ToString(); break;
                            default:
                                throw new ArgumentNullException();

                        }

                        var channelBitOffset = ByteArrayToInt(configData.Skip(startIndexForParameters + 13).Take(4).ToArray());
                        channel.ChannelBitOffset = channelBitOffset;
                        var channelWordOffset = ByteArrayToInt(configData.Skip(startIndexForParameters + 17).Take(4).ToArray());
                        channel.ChannelWordOffset = channelWordOffset;
                        startIndexForParameters += sizeOfChannelInBytes;
                        iOModule.ProcessDataChannels.Add(channel);

                    }

                    // The next module record starts right after the last channel record, so module
                    // records have no fixed size and must be read in order.
                    startIndexForModule = startIndexForParameters;
                    header.IOModules.Add(iOModule);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region Header Compiled From Configuration Verification Methods
        /// <summary>
        /// Verification to check the StartTag
        /// </summary>
        /// <param name="configDataReceived">Config Data</param>
        /// <returns>
        /// bool accordingly
        /// </returns>
        public static bool CompareConfigStartTag(byte[] configDataReceived)
        {
            // The first nine bytes are decoded as ASCII with NULs removed, so a tag that contains
            // a zero byte comes out shorter and fails. The comparison uses the first nine
            // characters of the literal.
            var startTag = ByteArrayToString(configDataReceived.Take(9).ToArray());
            if (startTag == "IXRIFENConfg".Substring(0, 9))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Verification to check the Signature.
        /// </summary>
        /// <param name="configDataReceived">Config Data</param>
        /// <returns>
        /// bool accordingly
        /// </returns>
        public static bool CompareSignature(byte[] configDataReceived)
        {
            // The last two bytes form the signature, and ByteArrayToInt zero-pads them, so on a
            // little-endian machine they must be 0x5A then 0xA5 to equal 0xA55A. A buffer of fewer
            // than two bytes pads to a smaller value and returns false.
            var signature = ByteArrayToInt(configDataReceived.Skip(configDataReceived.Length - 2).Take(2).ToArray());
            if (signature == 0xA55A)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Verification to check the Filesize.
        /// </summary>
        /// <param name="configDataReceived">Config Data</param>
        /// <returns>
        /// bool accordingly
        /// </returns>
        public static bool CompareFileSize(byte[] configDataReceived)
        {
            var fileSize = 0;
            // The size field counts every byte except the 2-byte trailing signature; for a
            // 500-byte buffer the 4-byte field at 14..17 must read 498.
            var bytesCount = configDataReceived.Length - 2;
            fileSize = ByteArrayToInt(configDataReceived.Skip(14).Take(4).ToArray());

            if (bytesCount == fileSize)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Verification to check the Check sum.
        /// </summary>
        /// <param name="configDataReceived">The config Data Receieved</param>
        /// <returns>
        /// bool accordingly
        /// </returns>
        public static bool CompareChecksum(byte[] configDataReceived)
        {
            // The sum covers bytes 0..21 and 26 through Length-3, skipping the 4-byte checksum
            // field at 22..25 and the 2-byte signature at the end.
            var byteArray = new List<byte>();
            var sumOfBytes = 0;
            var sumOfConfigBytes = 0;
            byteArray.AddRange(configDataReceived.Take(22));
            // Take(Length - 28) from index 26 stops two bytes before the end; for a 100-byte
            // buffer it covers 26..97.
            byteArray.AddRange(configDataReceived.Skip(26).Take(configDataReceived.Length - 28));
            foreach (var bytevalue in byteArray)
            {
                sumOfBytes = sumOfBytes + bytevalue;
            }

            // Only the low eight bits of the sum matter: a sum of 1000 leaves 232, so the expected
            // value is 24. When the remainder is 0 the result is 256, not 0, so the stored field
            // must then hold 256.
            var remainder = sumOfBytes % 256;

            var result = 256 - remainder;

            // The stored checksum is read as a 4-byte int, so its upper bytes must match the
            // result exactly, which means zero for any result from 1 to 255.
            sumOfConfigBytes = ByteArrayToInt(configDataReceived.Skip(22).Take(4).ToArray());
            if (result == sumOfConfigBytes)
                return true;
            else
                return false;
        }
        #endregion

        #region Common Methods
        /// <summary>
        /// To convert the byte array to string.
        /// </summary>
        /// <param name="ba">The ba.</param>
        /// <returns>
        /// string value.
        /// </returns>
        public static string ByteArrayToString(byte[] ba)
        {
            // ASCII decoding turns bytes above 0x7F into '?', and every NUL anywhere in the array
            // is removed, not only trailing padding.
            return Encoding.ASCII.GetString(ba).Replace("\0", string.Empty);
        }

        /// <summary>
        /// To convert the byte array to byte array string.
        /// </summary>
        /// <param name="ba">The ba.</param>
        /// <returns>
        /// string value.
        /// </returns>
        public static string ByteArrayToArrayOfByte(byte[] ba)
        {
            // Produces space-separated decimal numbers. Indices 5, 7 and 10 start a 2-byte value
            // read by ByteArrayToInt, and every other index is a single byte. For 12 bytes the
            // output has nine numbers: bytes 0..4 one by one, then 5-6, 7-8, byte 9, and 10-11.
            string temp = string.Empty;
            for (int i = 0; i < ba.Length; i++)
            {
                switch (i)
                {
                    case 5:
                    case 7:
                    case 10:
                        byte[] twoBytes = new byte[2];
                        // Array.Copy throws if a 2-byte field runs past the end, so an array whose
                        // last index is 5, 7 or 10 cannot be converted.
                        Array.Copy(ba, i, twoBytes, 0, 2);
                        temp = temp + ByteArrayToInt(twoBytes) + " ";
                        // Skipping the second byte of the pair keeps the positions aligned: after
                        // the pair at 5-6 the next index is 7, which starts another pair.
                        i = i + 1;
                        break;
                    default:
                        byte[] singleByte = new byte[1];
                        Array.Copy(ba, i, singleByte, 0, 1);
                        temp = temp + ByteArrayToInt(singleByte) + " ";
                        break;
                }

            }
            // Removes the trailing space. An empty input leaves temp empty, and Substring(0, -1)
            // then throws ArgumentOutOfRangeException.
            temp = temp.Substring(0, temp.Length - 1);
            return temp;
        }

        /// <summary>
        /// To convert the byte array to integer.
        /// </summary>
        /// <param name="ba">The ba.</param>
        /// <returns>
        /// integer value.
        /// </returns>
        public static int ByteArrayToInt(byte[] ba)
        {
            // Arrays shorter than four bytes are copied into the low end of a zeroed 4-byte
            // buffer, so on a little-endian machine [0x34, 0x12] gives 0x1234 = 4660 and an empty
            // array gives 0. Longer arrays use only their first four bytes.
            if (ba.Length < 4)
            {
                var arrayOfBytes = new byte[4];
                ba.CopyTo(arrayOfBytes, 0);
                return BitConverter.ToInt32(arrayOfBytes, 0);
            }

            return BitConverter.ToInt32(ba, 0);
        }

        /// <summary>
        /// Convert a byte array to Double value.
        /// </summary>
        /// <param name="ba">Byte array.</param>
        /// <returns>Converted Double value.</returns>
        public static double ByteArrayToDouble(byte[] ba)
        {
            // Same padding at eight bytes, but the bytes are read as a signed 64-bit integer and
            // that integer is returned as a double, so [0x01] yields 1.0.
            if (ba.Length < 8)
            {
                var arrayOfBytes = new byte[8];
                ba.CopyTo(arrayOfBytes, 0);
                return BitConverter.ToInt64(arrayOfBytes, 0);
            }

            return BitConverter.ToInt64(ba, 0);
        }

        /// <summary>
        /// To convert the different values to string.
        /// </summary>
        /// <param name="a">To add the value with dot and append with the next variable.</param>
        /// <param name="b">The b.</param>
        /// <param name="c">The c.</param>
        /// <param name="d">The d.</param>
        /// <returns>
        /// string value.
        /// </returns>
        public static string VersionJoiner(int a, int b, int c, int d)
        {
            return (d + "." + c + "." + b + "." + a);
        }

        /// <summary>
        /// To convert the different values to string.
        /// </summary>
        /// <param name="a">To add the value with dot and append with the next variable.</param>
        /// <param name="b">The b.</param>
        /// <param name="c">The c.</param>
        /// <param name="d">The d.</param>
        /// <returns>
        /// string value.
        /// </returns>
        public static string IPAddressJoiner(int a, int b, int c, int d)
        {
            // Unlike VersionJoiner, keeps the argument order, giving a.b.c.d.
            return (a + "." + b + "." + c + "." + d);
        }

        /// <summary>
        /// Deocde online write para from paramData
        /// </summary>
        /// <param name="paramData">Paramdata is applicable only if read back the parameter is false</param>
        /// <returns>List&lt;KeyValuePair&lt;System.Int32, ParameterModel&gt;&gt;.</returns>
        /// <exception cref="System.Exception">Parameter Data Invalid.</exception>
        internal static List<KeyValuePair<int, ParameterModel>> GetOnlineWrittenParameters(byte[] paramData)
        {
            // Record layout: [0] module id, [1..4] index/subindex bytes, [5] value size, [6..9]
            // value (Int32, little-endian), [10] write state.
            const int PARAM_STRUCT_SIZE = 11;
            // Each entry pairs the record's first byte with a model of the decoded parameter; the
            // list can hold several entries with the same key.
            var decodedParamMembers = new List<KeyValuePair<int, ParameterModel>>();

            try
            {
                // Null or empty input returns an empty list without error.
                if (paramData == null || paramData.Length == 0)
                {
                    return decodedParamMembers;
                }

                // The first byte is a count, but it only gates decoding: the number of records
                // comes from the remaining length divided by 11. A count of 3 with 22 bytes of
                // records yields two entries.
                int cnt = Convert.ToInt32(paramData[0]);
                var rawParamInstanceData = paramData.Skip(1).ToArray();

                // The length check runs before the count is looked at, so a buffer with count 0
                // still throws if its remaining length is not a multiple of 11; 23 trailing bytes
                // throw, 22 do not.
                if (rawParamInstanceData.Length % PARAM_STRUCT_SIZE != 0)
                {
                    throw new Exception("Parameter Data Invalid.");
                }

                if ((cnt > 0) && (rawParamInstanceData != null) && (rawParamInstanceData.Length != 0))
                {
                    for (int i = 0; i < rawParamInstanceData.Length; i += PARAM_STRUCT_SIZE)
                    {
                        Parameter parameter = new Parameter();
                        var bytesPerModule = rawParamInstanceData.Skip(i).Take(PARAM_STRUCT_SIZE).ToArray();
                        var cidPerModule = Convert.ToInt32(bytesPerModule[0]);
                        var indexBytes = bytesPerModule.Skip(1).Take(4).ToArray();

                        // Bytes 1..4 are reversed, and then the first two are reversed again. The
                        // index is therefore bytes 3 and 4 read little-endian, the sub-index is
                        // byte 2, and byte 1 is not used. Bytes 1..4 = 00 05 00 11 give index
                        // 0x1100 and sub-index 5.
                        Array.Reverse(indexBytes);//As index and subIndex bytes are to be reversed
                        var index16Bytes = indexBytes.Skip(0).Take(2).ToArray();

                        Array.Reverse(index16Bytes);
                        // The index is a signed Int16, so index bytes with the high bit set, such
                        // as 0x8000, produce a negative Index.
                        Int16 index = BitConverter.ToInt16(index16Bytes, 0);

                        UInt16 subIndex = Convert.ToUInt16(indexBytes[2]);

                        parameter.Index = index;
                        parameter.SubIndex = subIndex;

                        // Size is copied from the record but does not trim the value: all four
                        // value bytes are always read as one Int32 through BitConverter.
                        parameter.Size = Convert.ToInt32(bytesPerModule[5]);
                        var valueBytes = bytesPerModule.Skip(6).Take(4).ToArray();
                        int value = BitConverter.ToInt32(valueBytes, 0);
                        // The state byte is cast directly to WriteValueState without a range
                        // check, so a byte matching no member is stored as an undeclared value.
                        WriteValueState writeValueState = (WriteValueState)Convert.ToInt32(bytesPerModule[10]);

                        // The same decoded value is passed to the constructor and set as
                        // OnlineValue, both as decimal text.
                        ParameterModel parameterModel = new ParameterModel(parameter, false, value.ToString());
                        parameterModel.OnlineValue = value.ToString();
                        parameterModel.ParameterOnlineState = writeValueState;//This is to provide visiabilty for that the parameter value is online changed or not.

                        decodedParamMembers.Add(new KeyValuePair<int, ParameterModel>(cidPerModule, parameterModel));
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            return decodedParamMembers;
        }

        /// <summary>
        /// Deocde the forceValues(such as Store/Retrieve) from parameterData
        /// </summary>
        /// <param name="forceValueData">Data retrieved from slave</param>
        /// <returns>List&lt;ChannelModel&gt;.</returns>
        internal static List<ChannelModel> GetDecompiledForceValues(byte[] forceValueData)
        {
            const int FORCE_VALUE_STRUCT_SIZE = 14; // size of one force entry: channel type, channel offset, force mask and written mask
            List<ChannelModel> decodedForceValueMembers = new List<ChannelModel>();

            try
            {
                if (forceValueData == null || forceValueData.Length == 0)
                {
                    return decodedForceValueMembers;
                }

                // As with parameters, the leading count only gates decoding; the number of records
                // is the remaining length divided by 14.
                int cnt = Convert.ToInt32(forceValueData[0]);
                var rawForceValueInstanceData = forceValueData.Skip(1).ToArray();

                //length should be divisible by FORCE_VALUE_STRUCT_SIZE
                if (rawForceValueInstanceData == null || rawForceValueInstanceData.Length % FORCE_VALUE_STRUCT_SIZE != 0)
                {
                    throw new Exception("Force value Data Invalid.");
                }

                if ((cnt > 0) && (rawForceValueInstanceData != null) && (rawForceValueInstanceData.Length != 0))
                {
                    // Record layout from the reads below: +0 channel type, +1..+4 offset, +5 not
                    // read, +6..+9 force value, +10..+13 written mask.
                    for (int i = 0; i < rawForceValueInstanceData.Length; i += FORCE_VALUE_STRUCT_SIZE)
                    {
                        Channel channel = new Channel();
                        var bytesPerForceInstance = rawForceValueInstanceData.Skip(i).Take(FORCE_VALUE_STRUCT_SIZE).ToList();

                        //1 byte for Type
                        //4 bytes for channelBitorOffset/byteOffset(one of them)
                        var channelTypeByte = bytesPerForceInstance[0];
                        var channelTypeDependentOffsetBytes = bytesPerForceInstance.Skip(1).Take(4).ToArray();
                        // Only the Bit and Word types set an offset; any other type byte leaves
                        // the Channel's Type and offsets as the new Channel holds them.
                        switch (channelTypeByte)
                        {
                            case (byte)PLCDataType.Bit:
                                channel.Type = ChannelType.Bit.ToString();
                                // The four offset bytes are read as one Int32, and they become
                                // either the bit offset or the word offset depending on the type,
                                // never both.
                                channel.ChannelBitOffset = ByteArrayToInt(channelTypeDependentOffsetBytes);
                                break;
                            case (byte)PLCDataType.Word:
                                channel.Type = ChannelType.Word.ToString();
                                channel.ChannelWordOffset = ByteArrayToInt(channelTypeDependentOffsetBytes);
                                break;
                        }

                        // 4 bytes of Force Mask
                        var forceValueBytes = bytesPerForceInstance.Skip(6).Take(4).ToArray();
                        ChannelModel channelModel = new ChannelModel(channel);

                        // The type is compared case-insensitively with the ChannelType names, and
                        // only the matching offset is copied onto the model.
                        if (channelModel.Type.ToLower() == ChannelType.Bit.ToString().ToLower())
                            channelModel.ChannelBitOffset = channel.ChannelBitOffset;
                        else if (channelModel.Type.ToLower() == ChannelType.Word.ToString().ToLower())
                            channelModel.ChannelWordOffset = channel.ChannelWordOffset;

                        // The four force bytes are stored as they are, without conversion to a
                        // number.
                        channelModel.ForceValueBytes = forceValueBytes;

                        var writtenMasktBytes = bytesPerForceInstance.Skip(10).Take(4).ToArray();
                        if (writtenMasktBytes != null)
                        {
                            channelModel.WrittenMask = ByteArrayToInt(writtenMasktBytes);
                            // The written mask is kept both as an Int32 and as a 32-bit BitArray.
                            // BitArray numbers bits from the least significant bit of the first
                            // byte, so bit 0 is the lowest bit of byte +10.
                            channelModel.WrittenMaskBits = new BitArray(writtenMasktBytes);
                        }

                        // MaskBits starts with all 32 bits cleared and PendingMask at zero, so a
                        // freshly read entry carries no pending changes, and
                        // ForceValueDetectedOnHeader marks it as coming from this read.
                        channelModel.MaskBits = new BitArray(32);
                        channelModel.PendingMask = 0;
                        channelModel.ForceValueDetectedOnHeader = true;
                        decodedForceValueMembers.Add(channelModel);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            return decodedForceValueMembers;
        }

        /// <summary>
        /// Processes the slot diagnostics with both Slot0 and SlotH1(For BaseRack PrimaryHeader).
        /// </summary>
        /// <param name="slotDiagnosticBytes">Complete diagnostic information received byte.</param>
        /// <param name="slotDiagnosticInformation">Information about Memory Layout to extract specific information</param>
        /// <param name="header">Active header</param>
        /// <param name="slotDiagnosticMaxSize">Slotdiagnostic Max Size</param>
        /// <param name="diagnosticInfoList">Diagnostic Info List which will get updated</param>
        /// <returns><![CDATA[ObservableCollection<DiagnosticInfo>]]>.</returns>
        public static ObservableCollection<DiagnosticInfo> ProcessSlotDiagnotics(byte[] slotDiagnosticBytes, MemoryType slotDiagnosticInformation, HeaderModel header, int slotDiagnosticMaxSize, ObservableCollection<DiagnosticInfo> diagnosticInfoList)
        {
            // Module type 80 marks a reserved I/O module, which gets placeholder "R" columns and
            // uses no diagnostic block.
            const int RESERVED_MODULE_TYPE = 80;
            // iterations counts only the I/O modules that use a diagnostic block; it is not the
            // loop index.
            var iterations = 0;
            // Null or empty input returns the collection as passed, without clearing it.
            if (slotDiagnosticBytes == null || slotDiagnosticBytes.Length == 0)
            {
                return diagnosticInfoList;
            }

            var counterIncrementor = 0;

            try
            {
                DiagnosticInfo diagnosticInfo;
                HeaderModel header1;

                byte[] slotDiagnosticBytesPerSlot;
                // The caller's collection is cleared and refilled, and the same instance is
                // returned, so observers of the ObservableCollection see a reset followed by adds.
                diagnosticInfoList.Clear();
                // The P1/P2 and H2/ADP blocks are read when the header requires assembly or is a
                // BaseRackModel; the casts inside require it to really be a BaseRackModel, or they
                // throw InvalidCastException.
                if (header.RequiresHeaderAssembly || header.GetType().Equals(typeof(BaseRackModel)))
                {
                    var assemblyModulesCount = ((BaseRackModel)header).AssemblyModules.Count();
                    DiagnosticInfo diagnosticInfoH1 = new DiagnosticInfo();
                    DiagnosticInfo diagnosticInfoH2 = new DiagnosticInfo();
                    // The buffer is a run of blocks of slotDiagnosticMaxSize bytes. Block 0 is P1
                    // and block 1 is P2; with a size of 40 these are bytes 0..39 and 40..79.
                    var slotH1Info = slotDiagnosticBytes.Take(slotDiagnosticMaxSize).ToArray();
                    var slotH2Info = slotDiagnosticBytes.Skip(slotDiagnosticMaxSize).Take(slotDiagnosticMaxSize).ToArray();  // For Assembly only for Base Rack
                    diagnosticInfoH1.SlotNo = "P1";
                    diagnosticInfoH2.SlotNo = "P2";

                    // P1 and P2 are read with the primary header's diagnostic list. Each entry
                    // gives an offset and size inside a block and a data type that picks the
                    // conversion.
                    foreach (DiagnosticParameter diagnosticParameter in ((BaseRackModel)header).PrimaryHeader.SlotDiagnosticList)
                    {
                        // Entries are found by their default display text, so a definition whose
                        // text differs matches no branch and leaves the field unset.
                        if (diagnosticParameter.Name.DefaultText.ToString() == "Vendor")
                        {
                            var valueBytesForSlotH1 = slotH1Info.Skip(diagnosticParameter.DiagOffset).Take(diagnosticParameter.Size).ToArray();
                            var valueBytesForSlotH2 = slotH2Info.Skip(diagnosticParameter.DiagOffset).Take(diagnosticParameter.Size).ToArray();
                            if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.INT.ToString().ToLower())
                            {
                                // INT and WORD need at least two bytes, and DINT and DWORD need
                                // four; a smaller Size makes BitConverter throw, and the catch
                                // rethrows.
                                diagnosticInfoH1.Vendor = BitConverter.ToInt16(valueBytesForSlotH1, 0).ToString();
                                diagnosticInfoH2.Vendor = BitConverter.ToInt16(valueBytesForSlotH2, 0).ToString();
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.DINT.ToString().ToLower())
                            {
                                diagnosticInfoH1.Vendor = BitConverter.ToInt32(valueBytesForSlotH1, 0).ToString();
                                diagnosticInfoH2.Vendor = BitConverter.ToInt32(valueBytesForSlotH2, 0).ToString();
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.WORD.ToString().ToLower())
                            {
                                diagnosticInfoH1.Vendor = BitConverter.ToUInt16(valueBytesForSlotH1, 0).ToString();
                                diagnosticInfoH2.Vendor = BitConverter.ToUInt16(valueBytesForSlotH2, 0).ToString();
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.DWORD.ToString().ToLower())
                            {
                                diagnosticInfoH1.Vendor = BitConverter.ToUInt32(valueBytesForSlotH1, 0).ToString();
                                diagnosticInfoH2.Vendor = BitConverter.ToUInt32(valueBytesForSlotH2, 0).ToString();
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.STRING.ToString().ToLower())
                            {
                                // STRING values are decoded as UTF-8 here, unlike
                                // ByteArrayToString's ASCII, and NULs are removed.
                                var text1 = Encoding.UTF8.GetString(valueBytesForSlotH1);
                                diagnosticInfoH1.Vendor = text1.Replace("\0", string.Empty);
                                var text2 = Encoding.UTF8.GetString(valueBytesForSlotH2);
                                diagnosticInfoH2.Vendor = text2.Replace("\0", string.Empty);
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.BYTE.ToString().ToLower())
                            {
                                // BYTE uses only the first byte; a zero Size leaves an empty
                                // array, and indexing it throws.
                                diagnosticInfoH1.Vendor = Convert.ToInt32(valueBytesForSlotH1[0]).ToString();
                                diagnosticInfoH2.Vendor = Convert.ToInt32(valueBytesForSlotH2[0]).ToString();
                            }
                        }
                        else if (diagnosticParameter.Name.DefaultText.ToString() == "Configured module")
                        {
                            var valueBytesForSlotH1 = slotH1Info.Skip(diagnosticParameter.DiagOffset).Take(diagnosticParameter.Size).ToArray();
                            var valueBytesForSlotH2 = slotH2Info.Skip(diagnosticParameter.DiagOffset).Take(diagnosticParameter.Size).ToArray();
                            if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.INT.ToString().ToLower())
                            {
                                diagnosticInfoH1.ConfiguredModule = BitConverter.ToInt16(valueBytesForSlotH1, 0).ToString();
                                diagnosticInfoH2.ConfiguredModule = BitConverter.ToInt16(valueBytesForSlotH2, 0).ToString();
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.DINT.ToString().ToLower())
                            {
                                diagnosticInfoH1.ConfiguredModule = BitConverter.ToInt32(valueBytesForSlotH1, 0).ToString();
                                diagnosticInfoH2.ConfiguredModule = BitConverter.ToInt32(valueBytesForSlotH2, 0).ToString();
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.WORD.ToString().ToLower())
                            {
                                diagnosticInfoH1.ConfiguredModule = BitConverter.ToUInt16(valueBytesForSlotH1, 0).ToString();
                                diagnosticInfoH2.ConfiguredModule = BitConverter.ToUInt16(valueBytesForSlotH2, 0).ToString();
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.DWORD.ToString().ToLower())
                            {
                                diagnosticInfoH1.ConfiguredModule = BitConverter.ToUInt32(valueBytesForSlotH1, 0).ToString();
                                diagnosticInfoH2.ConfiguredModule = BitConverter.ToUInt32(valueBytesForSlotH2, 0).ToString();
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.STRING.ToString().ToLower())
                            {
                                var text1 = Encoding.UTF8.GetString(valueBytesForSlotH1);
                                diagnosticInfoH1.ConfiguredModule = text1.Replace("\0", string.Empty);
                                var text2 = Encoding.UTF8.GetString(valueBytesForSlotH2);
                                diagnosticInfoH2.ConfiguredModule = text2.Replace("\0", string.Empty);
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.BYTE.ToString().ToLower())
                            {
                                diagnosticInfoH1.ConfiguredModule = Convert.ToInt32(valueBytesForSlotH1[0]).ToString();
                                diagnosticInfoH2.ConfiguredModule = Convert.ToInt32(valueBytesForSlotH2[0]).ToString();
                            }
                        }
                        else if (diagnosticParameter.Name.ToString().Equals(Properties.Resources.VersionConfiguredModule))
                        {
                            var valueBytesForSlotH1 = slotH1Info.Skip(diagnosticParameter.DiagOffset).Take(diagnosticParameter.Size).ToArray();
                            var valueBytesForSlotH2 = slotH2Info.Skip(diagnosticParameter.DiagOffset).Take(diagnosticParameter.Size).ToArray();
                            var majorValueForSlotH1 = ByteArrayToInt(valueBytesForSlotH1.Skip(0).Take(1).ToArray());
                            var minorValueForSlotH1 = ByteArrayToInt(valueBytesForSlotH1.Skip(1).Take(1).ToArray());
                            var patchValueForSlotH1 = ByteArrayToInt(valueBytesForSlotH1.Skip(2).Take(1).ToArray());
                            var buildValueForSlotH1 = ByteArrayToInt(valueBytesForSlotH1.Skip(3).Take(1).ToArray());
                            diagnosticInfoH1.ConfiguredModuleVersion = VersionJoiner(majorValueForSlotH1, minorValueForSlotH1, patchValueForSlotH1, buildValueForSlotH1);

                            var majorValueForSlotH2 = ByteArrayToInt(valueBytesForSlotH2.Skip(0).Take(1).ToArray());
                            var minorValueForSlotH2 = ByteArrayToInt(valueBytesForSlotH2.Skip(1).Take(1).ToArray());
                            var patchValueForSlotH2 = ByteArrayToInt(valueBytesForSlotH2.Skip(2).Take(1).ToArray());
                            var buildValueForSlotH2 = ByteArrayToInt(valueBytesForSlotH2.Skip(3).Take(1).ToArray());
                            diagnosticInfoH2.ConfiguredModuleVersion = VersionJoiner(majorValueForSlotH2, minorValueForSlotH2, patchValueForSlotH2, buildValueForSlotH2);
                        }
                    }

                    // P1 and P2 have no present-module data in this read, so those columns are
                    // filled with "x".
                    diagnosticInfoH1.PresentdModule = "x";
                    diagnosticInfoH1.PresentModuleVersion = "x";
                    diagnosticInfoH1.HardwareVersion = "x";
                    diagnosticInfoH1.FirmwareVersion = "x";
                    diagnosticInfoH1.BackplaneBusVersion = "x";
                    diagnosticInfoH1.SlotErrorCode = "x";
                    diagnosticInfoH1.Description = "";
                    diagnosticInfoH2.PresentdModule = "x";
                    diagnosticInfoH2.PresentModuleVersion = "x";
                    diagnosticInfoH2.HardwareVersion = "x";
                    diagnosticInfoH2.FirmwareVersion = "x";
                    diagnosticInfoH2.BackplaneBusVersion = "x";
                    diagnosticInfoH2.SlotErrorCode = "x";
                    diagnosticInfoH2.Description = "";

                    // A P row is added only if its configured module text is non-empty; with a
                    // numeric type even a zero reads as "0" and is added.
                    if (!string.IsNullOrEmpty(diagnosticInfoH1.ConfiguredModule))
                        diagnosticInfoList.Add(diagnosticInfoH1);

                    if (!string.IsNullOrEmpty(diagnosticInfoH2.ConfiguredModule))
                        diagnosticInfoList.Add(diagnosticInfoH2);
                }

                // The header's own slot row comes next: H1 for a base rack, slot 0 otherwise.
                diagnosticInfo = new DiagnosticInfo();

                if (header.GetType().Equals(typeof(BaseRackModel)))
                {
                    diagnosticInfo.SlotNo = "H1";
                    header1 = ((BaseRackModel)header).PrimaryHeader;
                    // For a base rack the primary header's block is block 2, after P1 and P2, and
                    // I/O module blocks start at block 5, after H2 and ADP in blocks 3 and 4. With
                    // a size of 40, H1 is bytes 80..119 and the first module starts at 200.
                    slotDiagnosticBytesPerSlot = slotDiagnosticBytes.Skip(slotDiagnosticMaxSize * 2).Take(slotDiagnosticMaxSize).ToArray(); // Primary module starts only from 3rd block
                    counterIncrementor = 5;
                }
                else
                {
                    diagnosticInfo.SlotNo = "0";
                    header1 = header;
                    // For any other header its own block is block 0 and modules start at block 1,
                    // that is byte 40 for a size of 40.
                    slotDiagnosticBytesPerSlot = slotDiagnosticBytes.Take(slotDiagnosticMaxSize).ToArray();
                    counterIncrementor = 1;
                }

                // header1's diagnostic list is used for the header slot and later for every I/O
                // module, so one layout describes all module blocks.
                foreach (DiagnosticParameter diagnosticParameter1 in header1.SlotDiagnosticList)
                {
                    if (diagnosticParameter1.Name.DefaultText.ToString() == "Vendor")
                    {
                        var valueBytes = slotDiagnosticBytesPerSlot.Skip(diagnosticParameter1.DiagOffset).Take(diagnosticParameter1.Size).ToArray();
                        if (diagnosticParameter1.DataType.ToLower() == ChannelAndParameterDataType.INT.ToString().ToLower())
                        {
                            diagnosticInfo.Vendor = BitConverter.ToInt16(valueBytes, 0).ToString();
                        }
                        else if (diagnosticParameter1.DataType.ToLower() == ChannelAndParameterDataType.DINT.ToString().ToLower())
                        {
                            diagnosticInfo.Vendor = BitConverter.ToInt32(valueBytes, 0).ToString();
                        }
                        else if (diagnosticParameter1.DataType.ToLower() == ChannelAndParameterDataType.WORD.ToString().ToLower())
                        {
                            diagnosticInfo.Vendor = BitConverter.ToUInt16(valueBytes, 0).ToString();
                        }
                        else if (diagnosticParameter1.DataType.ToLower() == ChannelAndParameterDataType.DWORD.ToString().ToLower())
                        {
                            diagnosticInfo.Vendor = BitConverter.ToUInt32(valueBytes, 0).ToString();
                        }
                        else if (diagnosticParameter1.DataType.ToLower() == ChannelAndParameterDataType.STRING.ToString().ToLower())
                        {
                            var text1 = Encoding.UTF8.GetString(valueBytes);
                            diagnosticInfo.Vendor = text1.Replace("\0", string.Empty);
                        }
                        else if (diagnosticParameter1.DataType.ToLower() == ChannelAndParameterDataType.BYTE.ToString().ToLower())
                        {
                            diagnosticInfo.Vendor = Convert.ToInt32(valueBytes[0]).ToString();
                        }
                    }
                    else if (diagnosticParameter1.Name.DefaultText.ToString() == "Configured module")
                    {
                        var valueBytes = slotDiagnosticBytesPerSlot.Skip(diagnosticParameter1.DiagOffset).Take(diagnosticParameter1.Size).ToArray();
                        if (diagnosticParameter1.DataType.ToLower() == ChannelAndParameterDataType.INT.ToString().ToLower())
                        {
                            diagnosticInfo.ConfiguredModule = BitConverter.ToInt16(valueBytes, 0).ToString();
                        }
                        else if (diagnosticParameter1.DataType.ToLower() == ChannelAndParameterDataType.DINT.ToString().ToLower())
                        {
                            diagnosticInfo.ConfiguredModule = BitConverter.ToInt32(valueBytes, 0).ToString();
                        }
                        else if (diagnosticParameter1.DataType.ToLower() == ChannelAndParameterDataType.WORD.ToString().ToLower())
                        {
                            diagnosticInfo.ConfiguredModule = BitConverter.ToUInt16(valueBytes, 0).ToString();
                        }
                        else if (diagnosticParameter1.DataType.ToLower() == ChannelAndParameterDataType.DWORD.ToString().ToLower())
                        {
                            diagnosticInfo.ConfiguredModule = BitConverter.ToUInt32(valueBytes, 0).ToString();
                        }
                        else if (diagnosticParameter1.DataType.ToLower() == ChannelAndParameterDataType.STRING.ToString().ToLower())
                        {
                            var text1 = Encoding.UTF8.GetString(valueBytes);
                            diagnosticInfo.ConfiguredModule = text1.Replace("\0", string.Empty);
                        }
                        else if (diagnosticParameter1.DataType.ToLower() == ChannelAndParameterDataType.BYTE.ToString().ToLower())
                        {
                            diagnosticInfo.ConfiguredModule = Convert.ToInt32(valueBytes[0]).ToString();
                        }
                    }
                    else if (diagnosticParameter1.Name.DefaultText.ToString() == "Present Module")
                    {
                        var valueBytes = slotDiagnosticBytesPerSlot.Skip(diagnosticParameter1.DiagOffset).Take(diagnosticParameter1.Size).ToArray();
                        if (diagnosticParameter1.DataType.ToLower() == ChannelAndParameterDataType.INT.ToString().ToLower())
                        {
                            diagnosticInfo.PresentdModule = BitConverter.ToInt16(valueBytes, 0).ToString();
                        }
                        else if (diagnosticParameter1.DataType.ToLower() == ChannelAndParameterDataType.DINT.ToString().ToLower())
                        {
                            diagnosticInfo.PresentdModule = BitConverter.ToInt32(valueBytes, 0).ToString();
                        }
                        else if (diagnosticParameter1.DataType.ToLower() == ChannelAndParameterDataType.WORD.ToString().ToLower())
                        {
                            diagnosticInfo.PresentdModule = BitConverter.ToUInt16(valueBytes, 0).ToString();
                        }
                        else if (diagnosticParameter1.DataType.ToLower() == ChannelAndParameterDataType.DWORD.ToString().ToLower())
                        {
                            diagnosticInfo.PresentdModule = BitConverter.ToUInt32(valueBytes, 0).ToString();
                        }
                        else if (diagnosticParameter1.DataType.ToLower() == ChannelAndParameterDataType.STRING.ToString().ToLower())
                        {
                            var text1 = Encoding.UTF8.GetString(valueBytes);
                            diagnosticInfo.PresentdModule = text1.Replace("\0", string.Empty);
                        }
                        else if (diagnosticParameter1.DataType.ToLower() == ChannelAndParameterDataType.BYTE.ToString().ToLower())
                        {
                            diagnosticInfo.PresentdModule = Convert.ToInt32(valueBytes[0]).ToString();
                        }
                    }
                    else if (diagnosticParameter1.Name.DefaultText.ToString() == "Ver. Configured Module")
                    {
                        var valueBytes = slotDiagnosticBytesPerSlot.Skip(diagnosticParameter1.DiagOffset).Take(diagnosticParameter1.Size).ToArray();
                        var majorValue = ByteArrayToInt(valueBytes.Skip(0).Take(1).ToArray());
                        var minorValue = ByteArrayToInt(valueBytes.Skip(1).Take(1).ToArray());
                        var patchValue = ByteArrayToInt(valueBytes.Skip(2).Take(1).ToArray());
                        var buildValue = ByteArrayToInt(valueBytes.Skip(3).Take(1).ToArray());
                        diagnosticInfo.ConfiguredModuleVersion = VersionJoiner(majorValue, minorValue, patchValue, buildValue);
                    }
                    else if (diagnosticParameter1.Name.DefaultText.ToString() == "Ver. Present Module")
                    {
                        var valueBytes = slotDiagnosticBytesPerSlot.Skip(diagnosticParameter1.DiagOffset).Take(diagnosticParameter1.Size).ToArray();
                        var majorValue = ByteArrayToInt(valueBytes.Skip(0).Take(1).ToArray());
                        var minorValue = ByteArrayToInt(valueBytes.Skip(1).Take(1).ToArray());
                        var patchValue = ByteArrayToInt(valueBytes.Skip(2).Take(1).ToArray());
                        var buildValue = ByteArrayToInt(valueBytes.Skip(3).Take(1).ToArray());
                        diagnosticInfo.PresentModuleVersion = VersionJoiner(majorValue, minorValue, patchValue, buildValue);
                    }
                    else if (diagnosticParameter1.Name.DefaultText.ToString() == "HW Ver.")
                    {
                        var valueBytes = slotDiagnosticBytesPerSlot.Skip(diagnosticParameter1.DiagOffset).Take(diagnosticParameter1.Size).ToArray();
                        var majorValue = ByteArrayToInt(valueBytes.Skip(0).Take(1).ToArray());
                        var minorValue = ByteArrayToInt(valueBytes.Skip(1).Take(1).ToArray());
                        var patchValue = ByteArrayToInt(valueBytes.Skip(2).Take(1).ToArray());
                        var buildValue = ByteArrayToInt(valueBytes.Skip(3).Take(1).ToArray());
                        diagnosticInfo.HardwareVersion = VersionJoiner(majorValue, minorValue, patchValue, buildValue);
                    }
                    else if (diagnosticParameter1.Name.DefaultText.ToString() == "FW Ver.")
                    {
                        var valueBytes = slotDiagnosticBytesPerSlot.Skip(diagnosticParameter1.DiagOffset).Take(diagnosticParameter1.Size).ToArray();
                        var majorValue = ByteArrayToInt(valueBytes.Skip(0).Take(1).ToArray());
                        var minorValue = ByteArrayToInt(valueBytes.Skip(1).Take(1).ToArray());
                        var patchValue = ByteArrayToInt(valueBytes.Skip(2).Take(1).ToArray());
                        var buildValue = ByteArrayToInt(valueBytes.Skip(3).Take(1).ToArray());
                        diagnosticInfo.FirmwareVersion = VersionJoiner(majorValue, minorValue, patchValue, buildValue);
                    }
                    else if (diagnosticParameter1.Name.DefaultText.ToString() == "Backplane Ver.")
                    {
                        var valueBytes = slotDiagnosticBytesPerSlot.Skip(diagnosticParameter1.DiagOffset).Take(diagnosticParameter1.Size).ToArray();
                        var majorValue = ByteArrayToInt(valueBytes.Skip(0).Take(1).ToArray());
                        var minorValue = ByteArrayToInt(valueBytes.Skip(1).Take(1).ToArray());
                        var patchValue = ByteArrayToInt(valueBytes.Skip(2).Take(1).ToArray());
                        var buildValue = ByteArrayToInt(valueBytes.Skip(3).Take(1).ToArray());
                        diagnosticInfo.BackplaneBusVersion = VersionJoiner(majorValue, minorValue, patchValue, buildValue);
                    }
                    else if (diagnosticParameter1.Name.DefaultText.ToString() == "Error")
                    {
                        var valueBytes = slotDiagnosticBytesPerSlot.Skip(diagnosticParameter1.DiagOffset).Take(diagnosticParameter1.Size).ToArray();
                        if (diagnosticParameter1.DataType.ToLower() == ChannelAndParameterDataType.INT.ToString().ToLower())
                        {
                            diagnosticInfo.SlotErrorCode = BitConverter.ToInt16(valueBytes, 0).ToString();
                        }
                        else if (diagnosticParameter1.DataType.ToLower() == ChannelAndParameterDataType.DINT.ToString().ToLower())
                        {
                            diagnosticInfo.SlotErrorCode = BitConverter.ToInt32(valueBytes, 0).ToString();
                        }
                        else if (diagnosticParameter1.DataType.ToLower() == ChannelAndParameterDataType.WORD.ToString().ToLower())
                        {
                            diagnosticInfo.SlotErrorCode = BitConverter.ToUInt16(valueBytes, 0).ToString();
                        }
                        else if (diagnosticParameter1.DataType.ToLower() == ChannelAndParameterDataType.DWORD.ToString().ToLower())
                        {
                            diagnosticInfo.SlotErrorCode = BitConverter.ToUInt32(valueBytes, 0).ToString();
                        }
                        else if (diagnosticParameter1.DataType.ToLower() == ChannelAndParameterDataType.STRING.ToString().ToLower())
                        {
                            var text1 = Encoding.UTF8.GetString(valueBytes);
                            diagnosticInfo.SlotErrorCode = text1.Replace("\0", string.Empty);
                        }
                        else if (diagnosticParameter1.DataType.ToLower() == ChannelAndParameterDataType.BYTE.ToString().ToLower())
                        {
                            diagnosticInfo.SlotErrorCode = Convert.ToInt32(valueBytes[0]).ToString();
                        }

                        // The decimal text is parsed again and shown as at least four hex digits:
                        // "258" becomes "0102". Text that does not parse, such as a STRING code,
                        // becomes "0000", and a negative INT such as -1 becomes "FFFFFFFF".
                        if (!int.TryParse(diagnosticInfo.SlotErrorCode, out int intValue))
                            intValue = 0;
                        diagnosticInfo.SlotErrorCode = !string.IsNullOrEmpty(diagnosticInfo.SlotErrorCode) ? intValue.ToString("X4") : string.Empty;
                    }

                    // Description is set on each pass through the loop, so it is assigned only if
                    // the list has at least one entry.
                    diagnosticInfo.Description = header1.Description;
                }

                // The header row is added only when a configured module was decoded, so a list
                // without a matching entry, or a STRING made only of NULs, hides the row.
                if (!string.IsNullOrEmpty(diagnosticInfo.ConfiguredModule))
                    diagnosticInfoList.Add(diagnosticInfo);

                if (header.RequiresHeaderAssembly || header.GetType().Equals(typeof(BaseRackModel)))
                {
                    DiagnosticInfo diagnosticInfoA = new DiagnosticInfo();
                    DiagnosticInfo diagnosticInfoADP = new DiagnosticInfo();

                    // H2 sits in block 3 and ADP in block 4. Both are read with header1's list,
                    // which is the primary header for a base rack.
                    diagnosticInfoA.SlotNo = "H2";

                    //Extracting info only for H2 and Adapt
                    var slotA = slotDiagnosticBytes.Skip(slotDiagnosticMaxSize * 3).Take(slotDiagnosticMaxSize).ToArray();
                    var slotAdp = slotDiagnosticBytes.Skip(slotDiagnosticMaxSize * 4).Take(slotDiagnosticMaxSize).ToArray();  // For Assembly only for Base Rack
                    foreach (DiagnosticParameter diagnosticParameter in header1.SlotDiagnosticList)
                    {
                        // The vendor for H2 and ADP is taken only from an entry whose default text
                        // is "0001", not "Vendor" as for the other slots.
                        if (diagnosticParameter.Name.DefaultText.ToString() == "0001")
                        {
                            var valueBytesForSlotH1 = slotA.Skip(diagnosticParameter.DiagOffset).Take(diagnosticParameter.Size).ToArray();
                            var valueBytesForSlotH2 = slotAdp.Skip(diagnosticParameter.DiagOffset).Take(diagnosticParameter.Size).ToArray();
                            if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.INT.ToString().ToLower())
                            {
                                diagnosticInfoA.Vendor = BitConverter.ToInt16(valueBytesForSlotH1, 0).ToString();
                                diagnosticInfoADP.Vendor = BitConverter.ToInt16(valueBytesForSlotH2, 0).ToString();
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.DINT.ToString().ToLower())
                            {
                                diagnosticInfoA.Vendor = BitConverter.ToInt32(valueBytesForSlotH1, 0).ToString();
                                diagnosticInfoADP.Vendor = BitConverter.ToInt32(valueBytesForSlotH2, 0).ToString();
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.WORD.ToString().ToLower())
                            {
                                diagnosticInfoA.Vendor = BitConverter.ToUInt16(valueBytesForSlotH1, 0).ToString();
                                diagnosticInfoADP.Vendor = BitConverter.ToUInt16(valueBytesForSlotH2, 0).ToString();
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.DWORD.ToString().ToLower())
                            {
                                diagnosticInfoA.Vendor = BitConverter.ToUInt32(valueBytesForSlotH1, 0).ToString();
                                diagnosticInfoADP.Vendor = BitConverter.ToUInt32(valueBytesForSlotH2, 0).ToString();
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.STRING.ToString().ToLower())
                            {
                                var text1 = Encoding.UTF8.GetString(valueBytesForSlotH1);
                                diagnosticInfoA.Vendor = text1.Replace("\0", string.Empty);
                                var text2 = Encoding.UTF8.GetString(valueBytesForSlotH2);
                                diagnosticInfoADP.Vendor = text2.Replace("\0", string.Empty);
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.BYTE.ToString().ToLower())
                            {
                                diagnosticInfoA.Vendor = Convert.ToInt32(valueBytesForSlotH1[0]).ToString();
                                diagnosticInfoADP.Vendor = Convert.ToInt32(valueBytesForSlotH2[0]).ToString();
                            }
                        }
                        else if (diagnosticParameter.Name.DefaultText.ToString() == "Configured module")
                        {
                            var valueBytesForSlotH1 = slotA.Skip(diagnosticParameter.DiagOffset).Take(diagnosticParameter.Size).ToArray();
                            var valueBytesForSlotH2 = slotAdp.Skip(diagnosticParameter.DiagOffset).Take(diagnosticParameter.Size).ToArray();
                            if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.INT.ToString().ToLower())
                            {
                                diagnosticInfoA.ConfiguredModule = BitConverter.ToInt16(valueBytesForSlotH1, 0).ToString();
                                diagnosticInfoADP.ConfiguredModule = BitConverter.ToInt16(valueBytesForSlotH2, 0).ToString();
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.DINT.ToString().ToLower())
                            {
                                diagnosticInfoA.ConfiguredModule = BitConverter.ToInt32(valueBytesForSlotH1, 0).ToString();
                                diagnosticInfoADP.ConfiguredModule = BitConverter.ToInt32(valueBytesForSlotH2, 0).ToString();
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.WORD.ToString().ToLower())
                            {
                                diagnosticInfoA.ConfiguredModule = BitConverter.ToUInt16(valueBytesForSlotH1, 0).ToString();
                                diagnosticInfoADP.ConfiguredModule = BitConverter.ToUInt16(valueBytesForSlotH2, 0).ToString();
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.DWORD.ToString().ToLower())
                            {
                                diagnosticInfoA.ConfiguredModule = BitConverter.ToUInt32(valueBytesForSlotH1, 0).ToString();
                                diagnosticInfoADP.ConfiguredModule = BitConverter.ToUInt32(valueBytesForSlotH2, 0).ToString();
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.STRING.ToString().ToLower())
                            {
                                var text1 = Encoding.UTF8.GetString(valueBytesForSlotH1);
                                diagnosticInfoA.ConfiguredModule = text1.Replace("\0", string.Empty);
                                var text2 = Encoding.UTF8.GetString(valueBytesForSlotH2);
                                diagnosticInfoADP.ConfiguredModule = text2.Replace("\0", string.Empty);
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.BYTE.ToString().ToLower())
                            {
                                diagnosticInfoA.ConfiguredModule = Convert.ToInt32(valueBytesForSlotH1[0]).ToString();
                                diagnosticInfoADP.ConfiguredModule = Convert.ToInt32(valueBytesForSlotH2[0]).ToString();
                            }
                        }
                        else if (diagnosticParameter.Name.DefaultText.ToString() == "Present Module")
                        {
                            // Present module, versions and error are read only for H2; ADP keeps
                            // the "x" placeholders set below.
                            var valueBytes = slotA.Skip(diagnosticParameter.DiagOffset).Take(diagnosticParameter.Size).ToArray();
                            if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.INT.ToString().ToLower())
                            {
                                diagnosticInfoA.PresentdModule = BitConverter.ToInt16(valueBytes, 0).ToString();
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.DINT.ToString().ToLower())
                            {
                                diagnosticInfoA.PresentdModule = BitConverter.ToInt32(valueBytes, 0).ToString();
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.WORD.ToString().ToLower())
                            {
                                diagnosticInfoA.PresentdModule = BitConverter.ToUInt16(valueBytes, 0).ToString();
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.DWORD.ToString().ToLower())
                            {
                                diagnosticInfoA.PresentdModule = BitConverter.ToUInt32(valueBytes, 0).ToString();
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.STRING.ToString().ToLower())
                            {
                                var text1 = Encoding.UTF8.GetString(valueBytes);
                                diagnosticInfoA.PresentdModule = text1.Replace("\0", string.Empty);
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.BYTE.ToString().ToLower())
                            {
                                diagnosticInfoA.PresentdModule = Convert.ToInt32(valueBytes[0]).ToString();
                            }
                        }
                        else if (diagnosticParameter.Name.DefaultText.ToString() == "Ver. Configured Module")
                        {
                            var valueBytesForSlotH1 = slotA.Skip(diagnosticParameter.DiagOffset).Take(diagnosticParameter.Size).ToArray();
                            var valueBytesForSlotH2 = slotAdp.Skip(diagnosticParameter.DiagOffset).Take(diagnosticParameter.Size).ToArray();
                            var majorValueForSlotH1 = ByteArrayToInt(valueBytesForSlotH1.Skip(0).Take(1).ToArray());
                            var minorValueForSlotH1 = ByteArrayToInt(valueBytesForSlotH1.Skip(1).Take(1).ToArray());
                            var patchValueForSlotH1 = ByteArrayToInt(valueBytesForSlotH1.Skip(2).Take(1).ToArray());
                            var buildValueForSlotH1 = ByteArrayToInt(valueBytesForSlotH1.Skip(3).Take(1).ToArray());
                            diagnosticInfoA.ConfiguredModuleVersion = VersionJoiner(majorValueForSlotH1, minorValueForSlotH1, patchValueForSlotH1, buildValueForSlotH1);

                            var majorValueForSlotH2 = ByteArrayToInt(valueBytesForSlotH2.Skip(0).Take(1).ToArray());
                            var minorValueForSlotH2 = ByteArrayToInt(valueBytesForSlotH2.Skip(1).Take(1).ToArray());
                            var patchValueForSlotH2 = ByteArrayToInt(valueBytesForSlotH2.Skip(2).Take(1).ToArray());
                            var buildValueForSlotH2 = ByteArrayToInt(valueBytesForSlotH2.Skip(3).Take(1).ToArray());
                            diagnosticInfoADP.ConfiguredModuleVersion = VersionJoiner(majorValueForSlotH2, minorValueForSlotH2, patchValueForSlotH2, buildValueForSlotH2);
                        }
                        else if (diagnosticParameter.Name.DefaultText.ToString() == "Ver. Present Module")
                        {
                            var valueBytes = slotA.Skip(diagnosticParameter.DiagOffset).Take(diagnosticParameter.Size).ToArray();
                            var majorValue = ByteArrayToInt(valueBytes.Skip(0).Take(1).ToArray());
                            var minorValue = ByteArrayToInt(valueBytes.Skip(1).Take(1).ToArray());
                            var patchValue = ByteArrayToInt(valueBytes.Skip(2).Take(1).ToArray());
                            var buildValue = ByteArrayToInt(valueBytes.Skip(3).Take(1).ToArray());
                            diagnosticInfoA.PresentModuleVersion = VersionJoiner(majorValue, minorValue, patchValue, buildValue);
                        }
                        else if (diagnosticParameter.Name.DefaultText.ToString() == "HW Ver.")
                        {
                            var valueBytes = slotA.Skip(diagnosticParameter.DiagOffset).Take(diagnosticParameter.Size).ToArray();
                            var majorValue = ByteArrayToInt(valueBytes.Skip(0).Take(1).ToArray());
                            var minorValue = ByteArrayToInt(valueBytes.Skip(1).Take(1).ToArray());
                            var patchValue = ByteArrayToInt(valueBytes.Skip(2).Take(1).ToArray());
                            var buildValue = ByteArrayToInt(valueBytes.Skip(3).Take(1).ToArray());
                            diagnosticInfoA.HardwareVersion = VersionJoiner(majorValue, minorValue, patchValue, buildValue);
                        }
                        else if (diagnosticParameter.Name.DefaultText.ToString() == "FW Ver.")
                        {
                            var valueBytes = slotA.Skip(diagnosticParameter.DiagOffset).Take(diagnosticParameter.Size).ToArray();
                            var majorValue = ByteArrayToInt(valueBytes.Skip(0).Take(1).ToArray());
                            var minorValue = ByteArrayToInt(valueBytes.Skip(1).Take(1).ToArray());
                            var patchValue = ByteArrayToInt(valueBytes.Skip(2).Take(1).ToArray());
                            var buildValue = ByteArrayToInt(valueBytes.Skip(3).Take(1).ToArray());
                            diagnosticInfoA.FirmwareVersion = VersionJoiner(majorValue, minorValue, patchValue, buildValue);
                        }
                        else if (diagnosticParameter.Name.DefaultText.ToString() == "Backplane Ver.")
                        {
                            var valueBytes = slotA.Skip(diagnosticParameter.DiagOffset).Take(diagnosticParameter.Size).ToArray();
                            var majorValue = ByteArrayToInt(valueBytes.Skip(0).Take(1).ToArray());
                            var minorValue = ByteArrayToInt(valueBytes.Skip(1).Take(1).ToArray());
                            var patchValue = ByteArrayToInt(valueBytes.Skip(2).Take(1).ToArray());
                            var buildValue = ByteArrayToInt(valueBytes.Skip(3).Take(1).ToArray());
                            diagnosticInfoA.BackplaneBusVersion = VersionJoiner(majorValue, minorValue, patchValue, buildValue);
                        }
                        else if (diagnosticParameter.Name.DefaultText.ToString() == "Error")
                        {
                            var valueBytes = slotA.Skip(diagnosticParameter.DiagOffset).Take(diagnosticParameter.Size).ToArray();
                            if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.INT.ToString().ToLower())
                            {
                                diagnosticInfoA.SlotErrorCode = BitConverter.ToInt16(valueBytes, 0).ToString();
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.DINT.ToString().ToLower())
                            {
                                diagnosticInfoA.SlotErrorCode = BitConverter.ToInt32(valueBytes, 0).ToString();
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.WORD.ToString().ToLower())
                            {
                                diagnosticInfoA.SlotErrorCode = BitConverter.ToUInt16(valueBytes, 0).ToString();
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.DWORD.ToString().ToLower())
                            {
                                diagnosticInfoA.SlotErrorCode = BitConverter.ToUInt32(valueBytes, 0).ToString();
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.STRING.ToString().ToLower())
                            {
                                var text1 = Encoding.UTF8.GetString(valueBytes);
                                diagnosticInfoA.SlotErrorCode = text1.Replace("\0", string.Empty);
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.BYTE.ToString().ToLower())
                            {
                                diagnosticInfoA.SlotErrorCode = Convert.ToInt32(valueBytes[0]).ToString();
                            }

                            if (!int.TryParse(diagnosticInfoA.SlotErrorCode, out int intValue))
                                intValue = 0;
                            // Same hex text as for the header slot: empty stays empty, and
                            // anything unparsable becomes "0000".
                            diagnosticInfoA.SlotErrorCode = !string.IsNullOrEmpty(diagnosticInfoA.SlotErrorCode) ? intValue.ToString("X4") : string.Empty;
                        }

                        diagnosticInfoA.Description = header1.Description;
                    }

                    if (!string.IsNullOrEmpty(diagnosticInfoA.ConfiguredModule))
                        diagnosticInfoList.Add(diagnosticInfoA);
                    // ADP gets its slot label and placeholder columns after the loop, since only
                    // its vendor, configured module and configured version come from the buffer.
                    diagnosticInfoADP.SlotNo = "ADP";
                    diagnosticInfoADP.PresentdModule = "x";
                    diagnosticInfoADP.PresentModuleVersion = "x";
                    diagnosticInfoADP.HardwareVersion = "x";
                    diagnosticInfoADP.FirmwareVersion = "x";
                    diagnosticInfoADP.BackplaneBusVersion = "x";
                    diagnosticInfoADP.SlotErrorCode = "x";
                    diagnosticInfoADP.Description = "";
                    if (!string.IsNullOrEmpty(diagnosticInfoADP.ConfiguredModule))
                        diagnosticInfoList.Add(diagnosticInfoADP);
                }

                // One row is added for every entry of IOModuleCollection, whatever its state; only
                // modules that have an ID and are not reserved read a block.
                for (int i = 0; i < header.IOModuleCollection.Count; i++)
                {
                    DiagnosticInfo diagnosticInfoIO = new DiagnosticInfo();
                    // Slot label: "x" when there is neither a slot number nor an ID, "R" when only
                    // an ID exists, otherwise the slot number.
                    if (!header.IOModuleCollection[i].SlotNo.HasValue && !header.IOModuleCollection[i].HasID)
                    {
                        diagnosticInfoIO.SlotNo = "x";
                    }
                    else if (!header.IOModuleCollection[i].SlotNo.HasValue && header.IOModuleCollection[i].HasID)
                    {
                        diagnosticInfoIO.SlotNo = "R";
                    }
                    else
                    {
                        diagnosticInfoIO.SlotNo = header.IOModuleCollection[i].SlotNo.ToString();
                    }

                    if (header.IOModuleCollection[i].HasID && !header.IOModuleCollection[i].ModuleType.Equals(RESERVED_MODULE_TYPE))
                    {
                        // The block index is the first module block plus the count of modules
                        // already read. With a base rack, a size of 40 and a reserved module
                        // between two normal ones, the normal modules read bytes 200..239 and
                        // 240..279.
                        var moduleStartIndex = slotDiagnosticMaxSize * counterIncrementor + slotDiagnosticMaxSize * iterations;
                        foreach (DiagnosticParameter diagnosticParameter in header1.SlotDiagnosticList)
                        {
                            // Bytes are cut from the whole buffer at the module's block start plus
                            // the entry's offset, before the branch is chosen, so each entry is
                            // sliced whether or not it matches a name.
                            var valueBytes = slotDiagnosticBytes.Skip(moduleStartIndex + diagnosticParameter.DiagOffset).Take(diagnosticParameter.Size).ToArray();
                            if (diagnosticParameter.Name.DefaultText.ToString() == "Vendor")
                            {
                                if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.INT.ToString().ToLower())
                                {
                                    diagnosticInfoIO.Vendor = BitConverter.ToInt16(valueBytes, 0).ToString();
                                }
                                else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.DINT.ToString().ToLower())
                                {
                                    diagnosticInfoIO.Vendor = BitConverter.ToInt32(valueBytes, 0).ToString();
                                }
                                else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.WORD.ToString().ToLower())
                                {
                                    diagnosticInfoIO.Vendor = BitConverter.ToUInt16(valueBytes, 0).ToString();
                                }
                                else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.DWORD.ToString().ToLower())
                                {
                                    diagnosticInfoIO.Vendor = BitConverter.ToUInt32(valueBytes, 0).ToString();
                                }
                                else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.STRING.ToString().ToLower())
                                {
                                    var text1 = Encoding.UTF8.GetString(valueBytes);
                                    diagnosticInfoIO.Vendor = text1.Replace("\0", string.Empty);
                                }
                                else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.BYTE.ToString().ToLower())
                                {
                                    diagnosticInfoIO.Vendor = Convert.ToInt32(valueBytes[0]).ToString();
                                }
                                else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.REAL.ToString().ToLower())
                                {
                                    diagnosticInfoIO.Vendor = BitConverter.ToSingle(valueBytes, 0).ToString();
                                }
                            }
                            else if (diagnosticParameter.Name.DefaultText.ToString() == "Configured module")
                            {
                                if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.INT.ToString().ToLower())
                                {
                                    diagnosticInfoIO.ConfiguredModule = BitConverter.ToInt16(valueBytes, 0).ToString();
                                }
                                else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.DINT.ToString().ToLower())
                                {
                                    diagnosticInfoIO.ConfiguredModule = BitConverter.ToInt32(valueBytes, 0).ToString();
                                }
                                else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.WORD.ToString().ToLower())
                                {
                                    diagnosticInfoIO.ConfiguredModule = BitConverter.ToUInt16(valueBytes, 0).ToString();
                                }
                                else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.DWORD.ToString().ToLower())
                                {
                                    diagnosticInfoIO.ConfiguredModule = BitConverter.ToUInt32(valueBytes, 0).ToString();
                                }
                                else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.STRING.ToString().ToLower())
                                {
                                    var text1 = Encoding.UTF8.GetString(valueBytes);
                                    diagnosticInfoIO.ConfiguredModule = text1.Replace("\0", string.Empty);
                                }
                                else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.BYTE.ToString().ToLower())
                                {
                                    diagnosticInfoIO.ConfiguredModule = Convert.ToInt32(valueBytes[0]).ToString();
                                }
                                else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.REAL.ToString().ToLower())
                                {
                                    diagnosticInfoIO.ConfiguredModule = BitConverter.ToSingle(valueBytes, 0).ToString();
                                }
                            }
                            else if (diagnosticParameter.Name.DefaultText.ToString() == "Present Module")
                            {
                                if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.INT.ToString().ToLower())
                                {
                                    diagnosticInfoIO.PresentdModule = BitConverter.ToInt16(valueBytes, 0).ToString();
                                }
                                else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.DINT.ToString().ToLower())
                                {
                                    diagnosticInfoIO.PresentdModule = BitConverter.ToInt32(valueBytes, 0).ToString();
                                }
                                else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.WORD.ToString().ToLower())
                                {
                                    diagnosticInfoIO.PresentdModule = BitConverter.ToUInt16(valueBytes, 0).ToString();
                                }
                                else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.DWORD.ToString().ToLower())
                                {
                                    diagnosticInfoIO.PresentdModule = BitConverter.ToUInt32(valueBytes, 0).ToString();
                                }
                                else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.STRING.ToString().ToLower())
                                {
                                    var text1 = Encoding.UTF8.GetString(valueBytes);
                                    diagnosticInfoIO.PresentdModule = text1.Replace("\0", string.Empty);
                                }
                                else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.BYTE.ToString().ToLower())
                                {
                                    diagnosticInfoIO.PresentdModule = Convert.ToInt32(valueBytes[0]).ToString();
                                }
                                else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.REAL.ToString().ToLower())
                                {
                                    diagnosticInfoIO.PresentdModule = BitConverter.ToSingle(valueBytes, 0).ToString();
                                }
                            }
                            else if (diagnosticParameter.Name.DefaultText.ToString() == "Ver. Configured Module")
                            {
                                var majorValue = ByteArrayToInt(valueBytes.Skip(0).Take(1).ToArray());
                                var minorValue = ByteArrayToInt(valueBytes.Skip(1).Take(1).ToArray());
                                var patchValue = ByteArrayToInt(valueBytes.Skip(2).Take(1).ToArray());
                                var buildValue = ByteArrayToInt(valueBytes.Skip(3).Take(1).ToArray());
                                diagnosticInfoIO.ConfiguredModuleVersion = VersionJoiner(majorValue, minorValue, patchValue, buildValue);
                            }
                            else if (diagnosticParameter.Name.DefaultText.ToString() == "Ver. Present Module")
                            {
                                var majorValue = ByteArrayToInt(valueBytes.Skip(0).Take(1).ToArray());
                                var minorValue = ByteArrayToInt(valueBytes.Skip(1).Take(1).ToArray());
                                var patchValue = ByteArrayToInt(valueBytes.Skip(2).Take(1).ToArray());
                                var buildValue = ByteArrayToInt(valueBytes.Skip(3).Take(1).ToArray());
                                diagnosticInfoIO.PresentModuleVersion = VersionJoiner(majorValue, minorValue, patchValue, buildValue);
                            }
                            else if (diagnosticParameter.Name.DefaultText.ToString() == "HW Ver.")
                            {
                                var majorValue = ByteArrayToInt(valueBytes.Skip(0).Take(1).ToArray());
                                var minorValue = ByteArrayToInt(valueBytes.Skip(1).Take(1).ToArray());
                                var patchValue = ByteArrayToInt(valueBytes.Skip(2).Take(1).ToArray());
                                var buildValue = ByteArrayToInt(valueBytes.Skip(3).Take(1).ToArray());
                                diagnosticInfoIO.HardwareVersion = VersionJoiner(majorValue, minorValue, patchValue, buildValue);
                            }
                            else if (diagnosticParameter.Name.DefaultText.ToString() == "FW Ver.")
                            {
                                var majorValue = ByteArrayToInt(valueBytes.Skip(0).Take(1).ToArray());
                                var minorValue = ByteArrayToInt(valueBytes.Skip(1).Take(1).ToArray());
                                var patchValue = ByteArrayToInt(valueBytes.Skip(2).Take(1).ToArray());
                                var buildValue = ByteArrayToInt(valueBytes.Skip(3).Take(1).ToArray());
                                diagnosticInfoIO.FirmwareVersion = VersionJoiner(majorValue, minorValue, patchValue, buildValue);
                            }
                            else if (diagnosticParameter.Name.DefaultText.ToString() == "Backplane Ver.")
                            {
                                var majorValue = ByteArrayToInt(valueBytes.Skip(0).Take(1).ToArray());
                                var minorValue = ByteArrayToInt(valueBytes.Skip(1).Take(1).ToArray());
                                var patchValue = ByteArrayToInt(valueBytes.Skip(2).Take(1).ToArray());
                                var buildValue = ByteArrayToInt(valueBytes.Skip(3).Take(1).ToArray());
                                diagnosticInfoIO.BackplaneBusVersion = VersionJoiner(majorValue, minorValue, patchValue, buildValue);
                            }
                            else if (diagnosticParameter.Name.DefaultText.ToString() == "Error")
                            {
                                if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.INT.ToString().ToLower())
                                {
                                    diagnosticInfoIO.SlotErrorCode = BitConverter.ToInt16(valueBytes, 0).ToString();
                                }
                                else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.DINT.ToString().ToLower())
                                {
                                    diagnosticInfoIO.SlotErrorCode = BitConverter.ToInt32(valueBytes, 0).ToString();
                                }
                                else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.WORD.ToString().ToLower())
                                {
                                    diagnosticInfoIO.SlotErrorCode = BitConverter.ToUInt16(valueBytes, 0).ToString();
                                }
                                else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.DWORD.ToString().ToLower())
                                {
                                    diagnosticInfoIO.SlotErrorCode = BitConverter.ToUInt32(valueBytes, 0).ToString();
                                }
                                else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.STRING.ToString().ToLower())
                                {
                                    var text1 = Encoding.UTF8.GetString(valueBytes);
                                    diagnosticInfoIO.SlotErrorCode = text1.Replace("\0", string.Empty);
                                }
                                else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.BYTE.ToString().ToLower())
                                {
                                    diagnosticInfoIO.SlotErrorCode = Convert.ToInt32(valueBytes[0]).ToString();
                                }

                                if (!int.TryParse(diagnosticInfoIO.SlotErrorCode, out int moduleErrorValue))
                                    moduleErrorValue = 0;
                                diagnosticInfoIO.SlotErrorCode = !string.IsNullOrEmpty(diagnosticInfoIO.SlotErrorCode) ? moduleErrorValue.ToString("X4") : string.Empty;
                            }

                            diagnosticInfoIO.Description = header.IOModuleCollection[i].Description;
                        }

                        // Only modules that were read advance iterations, so reserved or ID-less
                        // modules in between do not shift later blocks.
                        iterations++;
                    }
                    else if (header.IOModuleCollection[i].HasID && header.IOModuleCollection[i].ModuleType.Equals(RESERVED_MODULE_TYPE))
                    {
                        // Reserved modules are shown with "R" in every read-back column and keep
                        // their configured code and version from the model.
                        diagnosticInfoIO.Vendor = "R";
                        diagnosticInfoIO.ConfiguredModule = header.IOModuleCollection[i].OrderingCode;
                        diagnosticInfoIO.PresentdModule = "R";
                        diagnosticInfoIO.ConfiguredModuleVersion = header.IOModuleCollection[i].VersionInfo;
                        diagnosticInfoIO.PresentModuleVersion = "R";
                        diagnosticInfoIO.HardwareVersion = "R";
                        diagnosticInfoIO.FirmwareVersion = "R";
                        diagnosticInfoIO.BackplaneBusVersion = "R";
                        diagnosticInfoIO.SlotErrorCode = "R";
                        diagnosticInfoIO.Description = header.IOModuleCollection[i].Description;
                    }
                    else
                    {
                        // Modules without an ID get "x" in every read-back column and keep their
                        // configured code and version from the model.
                        diagnosticInfoIO.Vendor = "x";
                        diagnosticInfoIO.ConfiguredModule = header.IOModuleCollection[i].OrderingCode;
                        diagnosticInfoIO.PresentdModule = "x";
                        diagnosticInfoIO.ConfiguredModuleVersion = header.IOModuleCollection[i].VersionInfo;
                        diagnosticInfoIO.PresentModuleVersion = "x";
                        diagnosticInfoIO.HardwareVersion = "x";
                        diagnosticInfoIO.FirmwareVersion = "x";
                        diagnosticInfoIO.BackplaneBusVersion = "x";
                        diagnosticInfoIO.SlotErrorCode = "x";
                        diagnosticInfoIO.Description = header.IOModuleCollection[i].Description;
                    }

                    diagnosticInfoList.Add(diagnosticInfoIO);
                }

                return diagnosticInfoList;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// To convert the different value to VendorId string value.
        /// </summary>
        /// <param name="a">To add the value with dot and append with the next variable.</param>
        /// <param name="b">The b.</param>
        /// <returns>
        /// string value.
        /// </returns>
        public static string VendorIDJoiner(int a, int b)
        {
            // Joins the two values last first: (3, 7) gives "7.3".
            return (b + "." + a);
        }

        /// <summary>
        /// Processes the error codes.
        /// </summary>
        /// <param name="errorCodeBytes">The error code bytes.</param>
        /// <param name="error_Codes">The error_ codes.</param>
        /// <param name="header">The header.</param>
        /// <param name="slotDiagnosticMaxSize">Maximum size of the slot diagnostic.</param>
        /// <returns>List of slot, error code and hexadecimal error code.</returns>
        public static List<Tuple<string, string, string>> ProcessErrorCode(byte[] errorCodeBytes, MemoryType error_Codes, HeaderModel header, int slotDiagnosticMaxSize)
        {
            string text = string.Empty;
            // Error codes use two bytes per slot, in the same block order as the diagnostics: P1,
            // P2, header slot, H2, ADP, then modules.
            var byteSize = 2;
            string text1 = string.Empty;
            string text2 = string.Empty;
            string text4 = string.Empty;
            string text5 = string.Empty;
            string text6 = string.Empty;
            string text7 = string.Empty;
            string text11 = string.Empty;
            string text12 = string.Empty;
            string text13 = string.Empty;
            int iterations = 0;
            byte[] slotDiagnosticBytesPerSlot = null;
            HeaderModel header1;
            // counter is the index of the first module's 2-byte field: 5 for a base rack, 1
            // otherwise.
            int counter = 0;
            List<Tuple<string, string, string>> list = new List<Tuple<string, string, string>>();
            // Null or empty input returns an empty list.
            if (errorCodeBytes == null || errorCodeBytes.Length == 0)
            {
                return list;
            }

            try
            {
                if (header.RequiresHeaderAssembly || header.GetType().Equals(typeof(BaseRackModel)))
                {
                    // P1 is bytes 0..1 and P2 is bytes 2..3.
                    byte[] errorCodeH1 = errorCodeBytes.Take(byteSize).ToArray();
                    byte[] errorCodeH2 = errorCodeBytes.Skip(byteSize).Take(byteSize).ToArray();

                    foreach (DiagnosticParameter diagnosticParameter in ((BaseRackModel)header).PrimaryHeader.SlotDiagnosticList)
                    {
                        if (diagnosticParameter.Name.DefaultText.ToString() == "Error")
                        {
                            // Every numeric type is read here as a signed 16-bit value, so bytes
                            // FF FF give -1, which becomes "FFFFFFFF" after hex formatting.
                            if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.INT.ToString().ToLower())
                            {
                                text1 = BitConverter.ToInt16(errorCodeH1, 0).ToString();
                                text2 = BitConverter.ToInt16(errorCodeH2, 0).ToString();
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.DINT.ToString().ToLower())
                            {
                                text1 = BitConverter.ToInt16(errorCodeH1, 0).ToString();
                                text2 = BitConverter.ToInt16(errorCodeH2, 0).ToString();
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.WORD.ToString().ToLower())
                            {
                                text1 = BitConverter.ToInt16(errorCodeH1, 0).ToString();
                                text2 = BitConverter.ToInt16(errorCodeH2, 0).ToString();
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.DWORD.ToString().ToLower())
                            {
                                text1 = BitConverter.ToInt16(errorCodeH1, 0).ToString();
                                text2 = BitConverter.ToInt16(errorCodeH2, 0).ToString();
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.STRING.ToString().ToLower())
                            {
                                text1 = Encoding.UTF8.GetString(errorCodeH1).Replace("\0", string.Empty);
                                text2 = Encoding.UTF8.GetString(errorCodeH2).Replace("\0", string.Empty);
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.BYTE.ToString().ToLower())
                            {
                                // BYTE uses only the first of the two bytes.
                                text1 = Convert.ToInt32(errorCodeH1[0]).ToString();
                                text2 = Convert.ToInt32(errorCodeH2[0]).ToString();
                            }
                        }
                    }

                    if (!int.TryParse(text1, out int intValueP1))
                        intValueP1 = 0;

                    // An empty text, when no Error entry matched, gives an empty hex column;
                    // otherwise the value is shown with at least four hex digits.
                    text11 = !string.IsNullOrEmpty(text1) ? intValueP1.ToString("X4") : string.Empty;
                    // Each tuple holds the slot label, the decimal text and the hex text.
                    Tuple<string, string, string> tupleValueP1 = new Tuple<string, string, string>("P1", text1, text11);
                    list.Add(tupleValueP1);

                    if (!int.TryParse(text2, out int intValueP2))
                        intValueP2 = 0;

                    text12 = !string.IsNullOrEmpty(text2) ? intValueP2.ToString("X4") : string.Empty;
                    Tuple<string, string, string> tupleValueP2 = new Tuple<string, string, string>("P2", text2, text12);
                    list.Add(tupleValueP2);
                }

                if (header.GetType().Equals(typeof(BaseRackModel)))
                {
                    header1 = ((BaseRackModel)header).PrimaryHeader;
                    // For a base rack the header slot's code is bytes 4..5 and module codes start
                    // at 2 × 5 = byte 10; otherwise it is bytes 0..1 and modules start at byte 2.
                    slotDiagnosticBytesPerSlot = errorCodeBytes.Skip(byteSize * 2).Take(byteSize).ToArray();
                    counter = 5;
                }
                else
                {
                    header1 = header;
                    slotDiagnosticBytesPerSlot = errorCodeBytes.Skip(0).Take(byteSize).ToArray();
                    counter = 1;
                }

                foreach (DiagnosticParameter diagnosticParameter1 in header1.SlotDiagnosticList)
                {
                    if (diagnosticParameter1.Name.DefaultText.ToString() == "Error")
                    {
                        if (diagnosticParameter1.DataType.ToLower() == ChannelAndParameterDataType.INT.ToString().ToLower())
                        {
                            text = BitConverter.ToInt16(slotDiagnosticBytesPerSlot, 0).ToString();
                        }
                        else if (diagnosticParameter1.DataType.ToLower() == ChannelAndParameterDataType.DINT.ToString().ToLower())
                        {
                            // This slot holds only two bytes, so DInt and DWord codes are read
                            // as 16-bit values.
                            text = BitConverter.ToInt16(slotDiagnosticBytesPerSlot, 0).ToString();
                        }
                        else if (diagnosticParameter1.DataType.ToLower() == ChannelAndParameterDataType.WORD.ToString().ToLower())
                        {
                            // For the header slot, WORD and DWORD are read unsigned, so FF FF
                            // gives 65535 and "FFFF", unlike the signed read for P1 and P2.
                            text = BitConverter.ToUInt16(slotDiagnosticBytesPerSlot, 0).ToString();
                        }
                        else if (diagnosticParameter1.DataType.ToLower() == ChannelAndParameterDataType.DWORD.ToString().ToLower())
                        {
                            text = BitConverter.ToUInt16(slotDiagnosticBytesPerSlot, 0).ToString();
                        }
                        else if (diagnosticParameter1.DataType.ToLower() == ChannelAndParameterDataType.STRING.ToString().ToLower())
                        {
                            text = Encoding.UTF8.GetString(slotDiagnosticBytesPerSlot).Replace("\0", string.Empty);
                        }
                        else if (diagnosticParameter1.DataType.ToLower() == ChannelAndParameterDataType.BYTE.ToString().ToLower())
                        {
                            text = Convert.ToInt32(slotDiagnosticBytesPerSlot[0]).ToString();
                        }
                    }
                }

                if (!int.TryParse(text, out int intValue))
                    intValue = 0;

                text4 = !string.IsNullOrEmpty(text) ? intValue.ToString("X4") : string.Empty;
                // The header slot is labelled "0" in both cases, including a base rack's H1.
                Tuple<string, string, string> tupleValue = new Tuple<string, string, string>("0", text, text4);
                list.Add(tupleValue);

                if (header.RequiresHeaderAssembly || header.GetType().Equals(typeof(BaseRackModel)))
                {
                    //Extracting info only for H2 and Adap
                    byte[] errorValueForSlotH2 = errorCodeBytes.Skip(byteSize * 3).Take(byteSize).ToArray();
                    // H2 is bytes 6..7 and ADP is bytes 8..9.
                    byte[] errorValueForAdapSlot = errorCodeBytes.Skip(byteSize * 4).Take(byteSize).ToArray();
                    foreach (DiagnosticParameter diagnosticParameter in ((BaseRackModel)header).PrimaryHeader.SlotDiagnosticList)
                    {
                        if (diagnosticParameter.Name.DefaultText.ToString() == "Error")
                        {
                            if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.INT.ToString().ToLower())
                            {
                                text5 = BitConverter.ToInt16(errorValueForSlotH2, 0).ToString();
                                text6 = BitConverter.ToInt16(errorValueForAdapSlot, 0).ToString();
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.DINT.ToString().ToLower())
                            {
                                text5 = BitConverter.ToInt16(errorValueForSlotH2, 0).ToString();
                                text6 = BitConverter.ToInt16(errorValueForAdapSlot, 0).ToString();
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.WORD.ToString().ToLower())
                            {
                                text5 = BitConverter.ToInt16(errorValueForSlotH2, 0).ToString();
                                text6 = BitConverter.ToInt16(errorValueForAdapSlot, 0).ToString();
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.DWORD.ToString().ToLower())
                            {
                                text5 = BitConverter.ToInt16(errorValueForSlotH2, 0).ToString();
                                text6 = BitConverter.ToInt16(errorValueForAdapSlot, 0).ToString();
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.STRING.ToString().ToLower())
                            {
                                text5 = Encoding.UTF8.GetString(errorValueForSlotH2).Replace("\0", string.Empty);
                                text6 = Encoding.UTF8.GetString(errorValueForAdapSlot).Replace("\0", string.Empty);
                            }
                            else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.BYTE.ToString().ToLower())
                            {
                                text5 = Convert.ToInt32(errorValueForSlotH2[0]).ToString();
                                text6 = Convert.ToInt32(errorValueForAdapSlot[0]).ToString();
                            }
                        }
                    }

                    if (!int.TryParse(text5, out int intValueH2))
                        intValueH2 = 0;

                    text7 = !string.IsNullOrEmpty(text5) ? intValueH2.ToString("X4") : string.Empty;
                    Tuple<string, string, string> tupleValueH2 = new Tuple<string, string, string>("H2", text5, text7);
                    list.Add(tupleValueH2);

                    if (!int.TryParse(text6, out int intValueADP))
                        intValueADP = 0;

                    text13 = !string.IsNullOrEmpty(text6) ? intValueADP.ToString("X4") : string.Empty;
                    Tuple<string, string, string> tupleValueADP = new Tuple<string, string, string>("ADP", text6, text13);
                    list.Add(tupleValueADP);
                }

                for (int i = 0; i < header.IOModuleCollection.Count; i++)
                {
                    // A module counts toward the offset only if it has an ID and is not reserved,
                    // decided here by IsReserved rather than by module type.
                    if (header.IOModuleCollection[i].HasID && !header.IOModuleCollection[i].IsReserved)
                    {
                        foreach (DiagnosticParameter diagnosticParameter in header1.SlotDiagnosticList)
                        {
                            if (diagnosticParameter.Name.DefaultText.ToString() == "Error")
                            {
                                // The offset is two bytes times the first module position plus the
                                // modules already read; the third module read for a base rack uses
                                // bytes 14..15.
                                var valueBytes = errorCodeBytes.Skip(byteSize * counter + byteSize * iterations).Take(byteSize).ToArray();
                                if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.INT.ToString().ToLower())
                                {
                                    text = BitConverter.ToInt16(valueBytes, 0).ToString();
                                }
                                else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.DINT.ToString().ToLower())
                                {
                                    text = BitConverter.ToInt16(valueBytes, 0).ToString();
                                }
                                else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.WORD.ToString().ToLower())
                                {
                                    text = BitConverter.ToUInt16(valueBytes, 0).ToString();
                                }
                                else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.DWORD.ToString().ToLower())
                                {
                                    text = BitConverter.ToUInt16(valueBytes, 0).ToString();
                                }
                                else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.STRING.ToString().ToLower())
                                {
                                    text = Encoding.UTF8.GetString(valueBytes).Replace("\0", string.Empty);
                                }
                                else if (diagnosticParameter.DataType.ToLower() == ChannelAndParameterDataType.BYTE.ToString().ToLower())
                                {
                                    text = Convert.ToInt32(valueBytes[0]).ToString();
                                }

                                if (!int.TryParse(text, out intValue))
                                    intValue = 0;
                                // Here the hex text is set even when the text is empty, which
                                // gives "0000".
                                text4 = intValue.ToString("X4");
                            }
                        }

                        iterations++;
                        if (header.IOModuleCollection[i].SlotNo.HasValue)
                        {
                            // The label is the position in IOModuleCollection plus one, not the
                            // module's SlotNo; modules without a slot number are labelled "x".
                            Tuple<string, string, string> tupleValue1 = new Tuple<string, string, string>((i + 1).ToString(), text, text4);
                            list.Add(tupleValue1);
                        }
                        else
                        {
                            Tuple<string, string, string> tupleValue1 = new Tuple<string, string, string>("x", text, text4);
                            list.Add(tupleValue1);
                        }
                    }
                }

                return list;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Verifies the Complete Write Parameter Status decoded from the data
        /// </summary>
        /// <param name="numberOfParameters">The number of parameters.</param>
        /// <param name="statusData">The status data.</param>
        private static void DecompileOnlineWriteParameterStatus(int numberOfParameters, byte[] statusData)
        {
            if (statusData == null)
            {
                throw new ArgumentNullException(nameof(statusData));
            }
        }

        /// <summary>
        /// Verify if parameter write is complete.
        /// </summary>
        /// <param name="numberOfParameters">No of parameters.</param>
        /// <param name="statusData">Status of operation.</param>
        public static bool CheckWriteParameterComplete(int numberOfParameters, byte[] statusData)
        {
            if (statusData == null)
            {
                throw new ArgumentNullException(nameof(statusData));
            }

            // Returns true as soon as any status byte equals 2. An empty array gives false, and
            // [1, 1, 2] gives true.
            return statusData.Any(b => b == 2);
        }
        #endregion
    }
}
