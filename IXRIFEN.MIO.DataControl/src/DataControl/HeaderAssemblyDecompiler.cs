/*
 * Turns an uploaded binary configuration image into a base rack with its assembly modules and
 * trailing I/O modules, checks an image's start tag, size, checksum and trailing signature, and
 * decodes force-value, written-parameter, slot-diagnostic and error-code byte blocks.
 * CreateProjectFromConfiguration drives the parse: it sets the static upload flag in Constants,
 * reads the fixed base-rack block at offset 26, then walks module records with one running offset
 * that each builder advances through a ref parameter, so records can only be read strictly in
 * order. Module records share one field layout: a fixed head, a variable-length parameter list,
 * and 23-byte channel records whose count ends the record. Only a header-type record reports how
 * many trailing I/O modules follow the module list. The diagnostic methods take the diagnostic
 * parameter list from a base rack's primary header and step through fixed-size per-module blocks,
 * counting only modules that have an ID.
 */
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.Infrastructure.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace IXRIFEN.MIO.DataControl
{
    /// <summary>
    /// All members are static and the class keeps no instance state. The only state shared between
    /// calls is the upload flag in Constants, which CreateProjectFromConfiguration writes and all
    /// three parameter loops read, so a second upload overwrites what the first one set.
    /// </summary>
    public class HeaderAssemblyDecompiler
    {
        #region Creating Project from Uploaded Configuration Data

        /// <summary>
        /// creates the project from .Net configuration from .Net and GX works upload.
        /// </summary>
        /// <param name="configData"></param>
        /// <returns></returns>
        public static BaseRackModel CreateProjectFromConfiguration(byte[] configData,int FieldBusId)
        {
            try
            {
                // BitConverter.ToUInt16 reads only the first two of the four bytes taken, so the
                // flag is true exactly when bytes 10 and 11 are both 0xFF. It has to be set before
                // any builder runs, because the parameter loops decide from it whether to read the
                // parameter number.
                Constants.IsGxWorksProjectUploaded = BitConverter.ToUInt16(configData.Skip(10).Take(4).ToArray(), 0) == ushort.MaxValue;
                // The module count is the two-byte field at 139..140, the last bytes of the fixed
                // base-rack block; for example bytes 0x03 0x00 give three module records to walk.
                int numberOfModules = ByteArrayToInt(configData.Skip(139).Take(2).ToArray());
                // 26 is where the base-rack record starts; BuildBaseRackFromConfiguration adds 115
                // to it, so the first module record is read at offset 141, directly after the
                // module count.
                int ioModuleOffset = 26;
                // Only a header-type record sets this, from the count stored after its channel
                // list. If no header record appears it stays 0 and no trailing I/O modules are
                // read; with several header records the last one read decides.
                int ioModuleCount = 0;
                var baseRackHeader = BuildBaseRackFromConfiguration(configData, ref ioModuleOffset);
                baseRackHeader.NumberOfSlots = numberOfModules;
                baseRackHeader.FieldBusId = FieldBusId;
                baseRackHeader.AssemblyModules = new List<GenericModule>();

                // Each pass consumes exactly one record, and the builder moves ioModuleOffset to
                // that record's end, so a wrong record length shifts every record after it.
                for (int i = 0; i < numberOfModules; i++)
                {
                    // Past the end, Skip/Take return short arrays that ByteArrayToInt pads to
                    // zero, so without this check a count larger than the image would quietly
                    // produce zero-filled modules instead of throwing ArgumentOutOfRangeException.
                    EnsureInRange(configData, ioModuleOffset, 1);

                    // Offset +53 is the module-type field of a record (the builders read it at +33
                    // and then +20). A value of 17 sends the record to the header builder, which
                    // also reads the trailer that sets ioModuleCount; any other value goes to the
                    // plain I/O module builder.
                    if (ByteArrayToInt(configData.Skip(ioModuleOffset + 53).Take(2).ToArray()) == 17)
                    {
                        baseRackHeader.AssemblyModules.Add(BuildBaseRackHeaderFromConfiguration(configData, ref ioModuleOffset, ref ioModuleCount));
                    }
                    else
                    {
                        baseRackHeader.AssemblyModules.Add(BuildBaseRackIOModuleFromConfiguration(configData, ref ioModuleOffset));
                    }
                }

                // The trailing I/O modules start where the last module record ended. The offset is
                // passed by value here because nothing after this call needs to know where the
                // parse stopped.
                BuildIOModuleFromConfiguration(baseRackHeader, configData, ioModuleOffset, ioModuleCount);
                return new BaseRackModel(baseRackHeader, true);
            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace, so a parse failure inside any
                // builder reaches the caller unchanged and no partial model is returned.
                throw;
            }
        }

        /// <summary>
        /// Gets the Primary Assembly module when the Assembly contaiains header inside.
        /// </summary>
        /// <param name="configData"></param>
        /// <param name="startIndex"></param>
        /// <param name="ioModuleCount"></param>
        /// <returns></returns>
        public static Header BuildBaseRackHeaderFromConfiguration(byte[] configData, ref int startIndex, ref int ioModuleCount)
        {
            try
            {
                Header header = new Header(true);
                var type = ByteArrayToString(configData.Skip(startIndex).Take(1).ToArray());

                // Layout relative to the record start s: s+0 is a one-byte type character, s+1..16
                // the ordering code, s+17 is not read, s+18..50 the user name and s+51..52 the
                // module number. Text fields go through ByteArrayToString, so NUL padding is
                // dropped.
                var orderingCode = configData.Skip(startIndex + 1).Take(16).ToArray();
                header.OrderingCode = ByteArrayToString(orderingCode);

                var userName = configData.Skip(startIndex + 18).Take(33).ToArray();
                header.UserName = ByteArrayToString(userName);

                // The module number is two bytes, low byte first; bytes 0x05 0x00 give Position 5.
                var moduleNumber = configData.Skip(startIndex + 51).Take(2).ToArray();
                header.Position = Convert.ToInt32(ByteArrayToInt(moduleNumber));

                // From here on offsets are relative to s+33, so +20 below is s+53, the same
                // module-type field the caller compared with 17. The parameter list and channel
                // list later advance startIndex further, and the caller sees its final value as
                // the start of the next record.
                startIndex = startIndex + 33;

                var moduleType = configData.Skip(startIndex + 20).Take(2).ToArray();
                header.ModuleType = ByteArrayToInt(moduleType);

                var majorVersion = ByteArrayToInt(configData.Skip(startIndex + 22).Take(1).ToArray());
                var minorVersion = ByteArrayToInt(configData.Skip(startIndex + 23).Take(1).ToArray());
                var buildVersion = ByteArrayToInt(configData.Skip(startIndex + 24).Take(1).ToArray());
                var revision = ByteArrayToInt(configData.Skip(startIndex + 25).Take(1).ToArray());

                header.VersionInfo = VersionJoiner(majorVersion, minorVersion, buildVersion, revision);

                var driver = configData.Skip(startIndex + 26).Take(1).ToArray();
                header.DeviceDriverUsed = ByteArrayToInt(driver);

                // SlotNo comes from the four-byte field at s+60..63; the driver byte sits just
                // before it at s+59 and the structure flag just after at s+64.
                var deviceAddr = configData.Skip(startIndex + 27).Take(4).ToArray();
                header.SlotNo = (ByteArrayToInt(deviceAddr));

                var definedMethod = configData.Skip(startIndex + 31).Take(1).ToArray();
                header.ModuleDefinedWithStructure = ByteArrayToInt(definedMethod);

                header.DeviceMemoryInfo = new List<DeviceMemoryType>();

                // The five memory areas are added later in this fixed order: input bits, input
                // words, output bits, output words, status bytes, so DeviceMemoryInfo always holds
                // them at indices 0 to 4.
                var xBit = new DeviceMemoryType();
                var xWord = new DeviceMemoryType();
                var yBit = new DeviceMemoryType();
                var yWord = new DeviceMemoryType();
                var sb = new DeviceMemoryType();


                // Four offset/size pairs of four bytes each fill +32..+63, that is s+65..96, each
                // pair read offset first.
                var xBit_Offset = configData.Skip(startIndex + 32).Take(4).ToArray();
                xBit.Offset = ByteArrayToInt(xBit_Offset);

                var xBit_Size = configData.Skip(startIndex + 36).Take(4).ToArray();
                xBit.Size = ByteArrayToInt(xBit_Size);
                xBit.Name = "Input Bit data (IX)";

                var xWord_Offset = configData.Skip(startIndex + 40).Take(4).ToArray();
                xWord.Offset = ByteArrayToInt(xWord_Offset);

                var xWord_Size = configData.Skip(startIndex + 44).Take(4).ToArray();
                xWord.Size = ByteArrayToInt(xWord_Size);
                xWord.Name = "Input word data (IW)";

                var yBit_Offset = configData.Skip(startIndex + 48).Take(4).ToArray();
                yBit.Offset = ByteArrayToInt(yBit_Offset);

                var yBit_Size = configData.Skip(startIndex + 52).Take(4).ToArray();
                yBit.Size = ByteArrayToInt(yBit_Size);
                yBit.Name = "Output Bit data (QX)";

                var yWord_Offset = configData.Skip(startIndex + 56).Take(4).ToArray();
                yWord.Offset = ByteArrayToInt(yWord_Offset);

                var yWord_Size = configData.Skip(startIndex + 60).Take(4).ToArray();
                yWord.Size = ByteArrayToInt(yWord_Size);
                yWord.Name = "Output word data (QW)";

                // The two bytes at +64..65 are not read in this builder; the status-byte area
                // starts at +66 with a four-byte offset and a two-byte size ending at +71.
                var sb_Offset = configData.Skip(startIndex + 66).Take(4).ToArray();
                sb.Offset = ByteArrayToInt(sb_Offset);

                var sb_Size = configData.Skip(startIndex + 70).Take(2).ToArray();
                sb.Size = ByteArrayToInt(sb_Size);
                sb.Name = "Status Bytes (SB)";
                header.DeviceMemoryInfo.Add(xBit);
                header.DeviceMemoryInfo.Add(xWord);
                header.DeviceMemoryInfo.Add(yBit);
                header.DeviceMemoryInfo.Add(yWord);
                header.DeviceMemoryInfo.Add(sb);



                // The parameter count is the two bytes at +72..73, and the first parameter record
                // starts right after them at +74, which is s+107.
                int noOfParam = ByteArrayToInt(configData.Skip(startIndex + 72).Take(2).ToArray());

                startIndex = startIndex + 72 + 2;

                header.Parameters = new List<Parameter>();

                // Each parameter record is a 13-byte head followed by Size value bytes: +1
                // sub-index, +2..3 index, +4..5 number, +6 access, +7..8 data-type code, +9..12
                // size; +0 is not read. A WORD parameter of size 2 therefore takes 15 bytes.
                for (int paramNumber = 0; paramNumber < noOfParam; paramNumber++)
                {
                    // The head must fit before any of its fields is read; the value bytes are
                    // checked separately once Size is known.
                    EnsureInRange(configData, startIndex, 13);

                    Parameter param = new Parameter();

                    var index = configData.Skip(startIndex + 2).Take(2).ToArray();
                    param.Index = ByteArrayToInt(index);

                    var subIndex = configData.Skip(startIndex + 1).Take(1).ToArray();
                    param.SubIndex = Convert.ToUInt16(ByteArrayToInt(subIndex));

                    // The parameter number is taken only when the static upload flag is false;
                    // otherwise Number keeps whatever the Parameter constructor gave it and bytes
                    // +4..5 are skipped.
                    if (!Constants.IsGxWorksProjectUploaded)
                    {
                        var paramNo = configData.Skip(startIndex + 4).Take(2).ToArray();
                        param.Number = ByteArrayToInt(paramNo);
                    }

                    var access = configData.Skip(startIndex + 6).Take(1).ToArray();
                    param.Access = ByteArrayToInt(access);

                    var d_Type = configData.Skip(startIndex + 7).Take(2).ToArray();
                    int dataType = ByteArrayToInt(d_Type);

                    // Codes map to ChannelAndParameterDataType names; code 1 and any code above 8
                    // match no case, so DataType is not assigned and no exception is raised on
                    // this path.
                    switch (dataType)
                    {
                        case 0: param.DataType = ChannelAndParameterDataType.BOOL.ToString(); break;
                        case 2: param.DataType = ChannelAndParameterDataType.BYTE.ToString(); break;
                        case 3: param.DataType = ChannelAndParameterDataType.WORD.ToString(); break;
                        case 4: param.DataType = ChannelAndParameterDataType.INT.ToString(); break;
                        case 5: param.DataType = ChannelAndParameterDataType.DWORD.ToString(); break;
                        case 6: param.DataType = ChannelAndParameterDataType.DINT.ToString(); break;
                        case 7: param.DataType = ChannelAndParameterDataType.REAL.ToString(); break;
                        case 8: param.DataType = ChannelAndParameterDataType.STRING.ToString(); break;
                    }

                    var size = configData.Skip(startIndex + 9).Take(4).ToArray();
                    param.Size = ByteArrayToInt(size);
                    // The value length must lie inside the image; a negative Size or one running
                    // past the end throws here, before the cursor is advanced.
                    EnsureInRange(configData, startIndex + 13, param.Size);

                    byte[] byteValue = new byte[10];

                    // Index 0x1100 with sub-index 5, 6 or 8 is decoded as a four-byte dotted
                    // address regardless of the decoded data type, and the type-based value switch
                    // is bypassed.
                    if ((param.Index == 0x1100 && param.SubIndex == 5) || (param.Index == 0x1100 && param.SubIndex == 6) || (param.Index == 0x1100 && param.SubIndex == 8))
                    {
                        int octet0 = ByteArrayToInt(configData.Skip(startIndex + 13).Take(1).ToArray());
                        int octet1 = ByteArrayToInt(configData.Skip(startIndex + 14).Take(1).ToArray());
                        int octet2 = ByteArrayToInt(configData.Skip(startIndex + 15).Take(1).ToArray());
                        int octet3 = ByteArrayToInt(configData.Skip(startIndex + 16).Take(1).ToArray());

                        if (octet0 == 0 && octet1 == 0 && octet2 == 0 && octet3 == 0)
                        {
                            param.Value = BeckHoffResources.SubnetNotAssignedString;
                        }
                        else
                        {
                            param.Value = $"{octet3}.{octet2}.{octet1}.{octet0}";
                        }
                    }
                    else
                    {
                        // Matching is on the exact, case-sensitive enum text. Every case except
                        // REAL turns up to the first four value bytes into a little-endian int
                        // through ByteArrayToInt, so a 2-byte value 0x34 0x12 becomes "4660".
                        switch (param.DataType)
                        {
                            case "Bool":
                                byteValue = configData.Skip(startIndex + 13).Take(param.Size).ToArray();
                                param.Value = ByteArrayToInt(byteValue).ToString();
                                break;
                            case "BYTE":
                                byteValue = configData.Skip(startIndex + 13).Take(param.Size).ToArray();
                                param.Value = ByteArrayToInt(byteValue).ToString();
                                break;
                            case "WORD":
                                byteValue = configData.Skip(startIndex + 13).Take(param.Size).ToArray();
                                param.Value = ByteArrayToInt(byteValue).ToString();
                                break;
                            case "DWORD":
                                byteValue = configData.Skip(startIndex + 13).Take(param.Size).ToArray();
                                param.Value = ByteArrayToInt(byteValue).ToString();
                                break;
                            case "INT":
                                byteValue = configData.Skip(startIndex + 13).Take(param.Size).ToArray();
                                param.Value = ByteArrayToInt(byteValue).ToString();
                                break;
                            case "DINT":
                                byteValue = configData.Skip(startIndex + 13).Take(param.Size).ToArray();
                                param.Value = ByteArrayToInt(byteValue).ToString();
                                break;
                            case "REAL":
                                byteValue = configData.Skip(startIndex + 13).Take(param.Size).ToArray();
                                // ToSingle reads four bytes from index 0, so a REAL entry needs a
                                // Size of at least four or BitConverter throws ArgumentException.
                                param.Value = BitConverter.ToSingle(byteValue, 0).ToString();
                                break;
                            case "STRING":
                                byteValue = configData.Skip(startIndex + 13).Take(param.Size).ToArray();
                                param.Value = ByteArrayToInt(byteValue).ToString();
                                break;
                            default:
                                break;
                        }
                    }

                    // The next record starts right after the head and the value bytes; this step
                    // is what keeps the cursor aligned with variable-length parameters.
                    startIndex = startIndex + 13 + param.Size;
                    header.Parameters.Add(param);
                }

                // Four bytes after the last parameter are skipped; +4..5 hold the channel count
                // and +6..7 the number of trailing I/O modules, handed back to the caller through
                // ioModuleCount.
                int noOfChannels = ByteArrayToInt(configData.Skip(startIndex + 4).Take(2).ToArray());
                int ioModuleCountPaginationByte = ByteArrayToInt(configData.Skip(startIndex + 6).Take(2).ToArray());

                ioModuleCount = ioModuleCountPaginationByte;

                // Channel records begin eight bytes past the end of the last parameter.
                startIndex = startIndex + 8;

                header.ProcessDataChannels = new List<Channel>();

                // Each channel record is 23 bytes: +0 type character, +1..4 id, +7..10 direction,
                // +11..12 data-type code, +13..16 bit offset, +17..20 word offset; +5..6 and
                // +21..22 are not read.
                for (int channelNumber = 0; channelNumber < noOfChannels; channelNumber++)
                {
                    // Only the first byte of the record is checked, so later fields that run past
                    // the end decode as zeros through the padded conversions.
                    EnsureInRange(configData, startIndex, 1);

                    Channel c = new Channel();

                    var moduleChannelType = ByteArrayToString(configData.Skip(startIndex).Take(1).ToArray());

                    var channelId = configData.Skip(startIndex + 1).Take(4).ToArray();
                    c.Id = ByteArrayToInt(channelId);

                    var channel_Dir = configData.Skip(startIndex + 7).Take(4).ToArray();
                    c.Direction = ByteArrayToInt(channel_Dir);

                    var d_dataType = configData.Skip(startIndex + 11).Take(2).ToArray();
                    int dType = ByteArrayToInt(d_dataType);
                    // Channels use the same codes as parameters, but an unknown code throws
                    // ArgumentNullException, which passes through every rethrowing catch and
                    // aborts the whole upload.
                    switch (dType)
                    {
                        case 0: c.DataType = ChannelAndParameterDataType.BOOL.ToString(); break;
                        case 2: c.DataType = ChannelAndParameterDataType.BYTE.ToString(); break;
                        case 3: c.DataType = ChannelAndParameterDataType.WORD.ToString(); break;
                        case 4: c.DataType = ChannelAndParameterDataType.INT.ToString(); break;
                        case 5: c.DataType = ChannelAndParameterDataType.DWORD.ToString(); break;
                        case 6: c.DataType = ChannelAndParameterDataType.DINT.ToString(); break;
                        case 7: c.DataType = ChannelAndParameterDataType.REAL.ToString(); break;
                        case 8: c.DataType = ChannelAndParameterDataType.STRING.ToString(); break;
                        default:
                            throw new ArgumentNullException();
                    }

                    var bitOffset = configData.Skip(startIndex + 13).Take(4).ToArray();
                    c.ChannelBitOffset = ByteArrayToInt(bitOffset);

                    var wordoffset = configData.Skip(startIndex + 17).Take(4).ToArray();
                    c.ChannelWordOffset = ByteArrayToInt(wordoffset);

                    // The record has no end marker; the channel count alone decides where this
                    // header record ends, and the ref startIndex reports that position back to
                    // CreateProjectFromConfiguration.
                    startIndex = startIndex + 23;
                    header.ProcessDataChannels.Add(c);
                }

                return header;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Creates the base rack from the uploaded configuration.
        /// </summary>
        /// <param name="configData"></param>
        /// <param name="startIndex"></param>
        /// <returns></returns>
        public static BaseRack BuildBaseRackFromConfiguration(byte[] configData, ref int startIndex)
        {
            try
            {
                BaseRack baseRack = new BaseRack();

                var type = ByteArrayToString(configData.Skip(26).Take(1).ToArray());

                // Offsets here are absolute and ignore startIndex: the base rack always sits at 26
                // and uses the same layout as a module record, with ordering code 27..42, user
                // name 44..76 and position 77..78. This method is therefore only valid for the
                // block at 26.
                var orderingCode = configData.Skip(27).Take(16).ToArray();
                baseRack.OrderingCode = ByteArrayToString(orderingCode);

                var userName = configData.Skip(44).Take(33).ToArray();
                baseRack.UserName = ByteArrayToString(userName);
                // Name mirrors UserName, so the rack's display name is the uploaded user name.
                baseRack.Name = baseRack.UserName;

                var position = configData.Skip(77).Take(2).ToArray();
                baseRack.Position = Convert.ToInt32(ByteArrayToInt(position));

                var moduleType = configData.Skip(79).Take(2).ToArray();
                // The remaining fields follow the module layout: module type 79..80, version bytes
                // 81..84 (printed reversed by VersionJoiner), driver 85, slot number 86..89 and
                // structure flag 90.
                baseRack.ModuleType = ByteArrayToInt(moduleType);

                var majorVersion = ByteArrayToInt(configData.Skip(81).Take(1).ToArray());
                var minorVersion = ByteArrayToInt(configData.Skip(82).Take(1).ToArray());
                var buildVersion = ByteArrayToInt(configData.Skip(83).Take(1).ToArray());
                var revision = ByteArrayToInt(configData.Skip(84).Take(1).ToArray());

                baseRack.VersionInfo = VersionJoiner(majorVersion, minorVersion, buildVersion, revision);

                var driver = configData.Skip(85).Take(1).ToArray();
                baseRack.DeviceDriverUsed = ByteArrayToInt(driver);

                var deviceAddr = configData.Skip(86).Take(4).ToArray();
                baseRack.SlotNo = (ByteArrayToInt(deviceAddr));

                var definedMethod = configData.Skip(90).Take(1).ToArray();
                baseRack.ModuleDefinedWithStructure = ByteArrayToInt(definedMethod);

                // Only the cursor is advanced: 26 + 115 = 141, the first module record. Bytes
                // 91..138 are not read, and 139..140 hold the module count that the caller reads
                // itself.
                startIndex = startIndex + 115;

                return baseRack;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Creates the IO Module from Uploaded Configured Module.
        /// </summary>
        /// <param name="header"></param>
        /// <param name="configData"></param>
        /// <param name="startIndexForModule"></param>
        /// <param name="noOfModulesConfigured"></param>
        public static void BuildIOModuleFromConfiguration(BaseRack header,
                                    byte[] configData, int startIndexForModule, int noOfModulesConfigured)
        {
            try
            {
                // IOModules is replaced, not appended to, so the rack keeps only the modules
                // produced by this call.
                header.IOModules = new List<IOModule>();
                // The cursor is local. Each pass reads one record with the header layout and moves
                // the cursor to the end of that record's channel list; noOfModulesConfigured is
                // the count taken from the header record's trailer.
                for (int moduleIndex = 0; moduleIndex < noOfModulesConfigured; moduleIndex++)
                {
                    EnsureInRange(configData, startIndexForModule, 1);

                    IOModule moduleHeader = new IOModule();

                    var type = ByteArrayToString(configData.Skip(startIndexForModule).Take(1).ToArray());

                    var orderingCode = configData.Skip(startIndexForModule + 1).Take(16).ToArray();
                    moduleHeader.OrderingCode = ByteArrayToString(orderingCode);

                    var userName = configData.Skip(startIndexForModule + 18).Take(33).ToArray();
                    moduleHeader.UserName = ByteArrayToString(userName);

                    var moduleNumber = configData.Skip(startIndexForModule + 51).Take(2).ToArray();
                    moduleHeader.Position = Convert.ToInt32(ByteArrayToInt(moduleNumber));

                    // The same 33-byte rebase as in the header builder, so +20 below is record
                    // offset 53.
                    startIndexForModule = startIndexForModule + 33;

                    var moduleType = configData.Skip(startIndexForModule + 20).Take(2).ToArray();
                    moduleHeader.ModuleType = ByteArrayToInt(moduleType);

                    var majorVersion = ByteArrayToInt(configData.Skip(startIndexForModule + 22).Take(1).ToArray());
                    var minorVersion = ByteArrayToInt(configData.Skip(startIndexForModule + 23).Take(1).ToArray());
                    var buildVersion = ByteArrayToInt(configData.Skip(startIndexForModule + 24).Take(1).ToArray());
                    var revision = ByteArrayToInt(configData.Skip(startIndexForModule + 25).Take(1).ToArray());

                    moduleHeader.VersionInfo = VersionJoiner(majorVersion, minorVersion, buildVersion, revision);

                    var driver = configData.Skip(startIndexForModule + 26).Take(1).ToArray();
                    moduleHeader.DeviceDriverUsed = ByteArrayToInt(driver);

                    var deviceAddr = configData.Skip(startIndexForModule + 27).Take(4).ToArray();
                    moduleHeader.SlotNo = (ByteArrayToInt(deviceAddr));

                    var definedMethod = configData.Skip(startIndexForModule + 31).Take(1).ToArray();
                    moduleHeader.ModuleDefinedWithStructure = ByteArrayToInt(definedMethod);

                    moduleHeader.DeviceMemoryInfo = new List<DeviceMemoryType>();

                    var xBit = new DeviceMemoryType();
                    var xWord = new DeviceMemoryType();
                    var yBit = new DeviceMemoryType();
                    var yWord = new DeviceMemoryType();
                    var sb = new DeviceMemoryType();

                    var xBit_Offset = configData.Skip(startIndexForModule + 32).Take(4).ToArray();
                    xBit.Offset = ByteArrayToInt(xBit_Offset);

                    var xBit_Size = configData.Skip(startIndexForModule + 36).Take(4).ToArray();
                    xBit.Size = ByteArrayToInt(xBit_Size);
                    xBit.Name = "Input Bit data (IX)";

                    var xWord_Offset = configData.Skip(startIndexForModule + 40).Take(4).ToArray();
                    xWord.Offset = ByteArrayToInt(xWord_Offset);

                    var xWord_Size = configData.Skip(startIndexForModule + 44).Take(4).ToArray();
                    xWord.Size = ByteArrayToInt(xWord_Size);
                    xWord.Name = "Input word data (IW)";

                    var yBit_Offset = configData.Skip(startIndexForModule + 48).Take(4).ToArray();
                    yBit.Offset = ByteArrayToInt(yBit_Offset);

                    var yBit_Size = configData.Skip(startIndexForModule + 52).Take(4).ToArray();
                    yBit.Size = ByteArrayToInt(yBit_Size);
                    yBit.Name = "Output Bit data (QX)";

                    var yWord_Offset = configData.Skip(startIndexForModule + 56).Take(4).ToArray();
                    yWord.Offset = ByteArrayToInt(yWord_Offset);

                    var yWord_Size = configData.Skip(startIndexForModule + 60).Take(4).ToArray();
                    yWord.Size = ByteArrayToInt(yWord_Size);
                    yWord.Name = "Output word data (QW)";

                    // The two bytes at +64..65 act as a marker: only 0xAAAA means that the
                    // status-byte area, parameters and channels follow.
                    int paginationByte = ByteArrayToInt(configData.Skip(startIndexForModule + 64).Take(2).ToArray());


                    if (paginationByte == 0xAAAA)
                    {
                        var sb_Offset = configData.Skip(startIndexForModule + 66).Take(4).ToArray();
                        sb.Offset = ByteArrayToInt(sb_Offset);

                        var sb_Size = configData.Skip(startIndexForModule + 70).Take(2).ToArray();
                        sb.Size = ByteArrayToInt(sb_Size);
                        sb.Name = "Status Bytes (SB)";
                        // All five memory areas are added only in the marked case, in the same
                        // order as for a header.
                        moduleHeader.DeviceMemoryInfo.Add(xBit);
                        moduleHeader.DeviceMemoryInfo.Add(xWord);
                        moduleHeader.DeviceMemoryInfo.Add(yBit);
                        moduleHeader.DeviceMemoryInfo.Add(yWord);
                        moduleHeader.DeviceMemoryInfo.Add(sb);

                        int noOfParam = ByteArrayToInt(configData.Skip(startIndexForModule + 72).Take(2).ToArray());

                        // A separate parameter cursor means the module cursor moves only once the
                        // whole record, channels included, has been read.
                        int startIndexForParam = startIndexForModule + 74;

                        moduleHeader.Parameters = new List<Parameter>();

                        for (int paramNumber = 0; paramNumber < noOfParam; paramNumber++)
                        {
                            EnsureInRange(configData, startIndexForParam, 13);

                            Parameter param = new Parameter();

                            var index = configData.Skip(startIndexForParam + 2).Take(2).ToArray();
                            param.Index = ByteArrayToInt(index);

                            var subIndex = configData.Skip(startIndexForParam + 1).Take(1).ToArray();
                            param.SubIndex = Convert.ToUInt16(ByteArrayToInt(subIndex));

                            if (!Constants.IsGxWorksProjectUploaded)
                            {
                                var paramNo = configData.Skip(startIndexForParam + 4).Take(2).ToArray();
                                param.Number = ByteArrayToInt(paramNo);
                            }

                            var access = configData.Skip(startIndexForParam + 6).Take(1).ToArray();
                            param.Access = ByteArrayToInt(access);

                            var d_Type = configData.Skip(startIndexForParam + 7).Take(2).ToArray();
                            int dataType = ByteArrayToInt(d_Type);

                            // This builder also accepts code 9 (BYTEARRAY) and 0x102
                            // (ARRAY_OF_BYTE). Unlike the header path, an unknown code throws
                            // ArgumentNullException and ends the upload.
                            switch (dataType)
                            {
                                case 0: param.DataType = ChannelAndParameterDataType.BOOL.ToString(); break;
                                case 2: param.DataType = ChannelAndParameterDataType.BYTE.ToString(); break;
                                case 3: param.DataType = ChannelAndParameterDataType.WORD.ToString(); break;
                                case 4: param.DataType = ChannelAndParameterDataType.INT.ToString(); break;
                                case 5: param.DataType = ChannelAndParameterDataType.DWORD.ToString(); break;
                                case 6: param.DataType = ChannelAndParameterDataType.DINT.ToString(); break;
                                case 7: param.DataType = ChannelAndParameterDataType.REAL.ToString(); break;
                                case 8: param.DataType = ChannelAndParameterDataType.STRING.ToString(); break;
                                case 9: param.DataType = ChannelAndParameterDataType.BYTEARRAY.ToString(); break;
                                case 0x102: param.DataType = ChannelAndParameterDataType.ARRAY_OF_BYTE.ToString(); break;
                                default:
                                    throw new ArgumentNullException();
                            }

                            var size = configData.Skip(startIndexForParam + 9).Take(4).ToArray();
                            param.Size = ByteArrayToInt(size);
                            EnsureInRange(configData, startIndexForParam + 13, param.Size);

                            byte[] byteValue = new byte[10];

                            // Every decoded type has a case here and the default throws, so a type
                            // whose text matches no case aborts the parse instead of leaving Value
                            // empty.
                            switch (param.DataType)
                            {
                                case "Bool":
                                    byteValue = configData.Skip(startIndexForParam + 13).Take(param.Size).ToArray();
                                    param.Value = ByteArrayToInt(byteValue).ToString();
                                    break;
                                case "BYTE":
                                    byteValue = configData.Skip(startIndexForParam + 13).Take(param.Size).ToArray();
                                    param.Value = ByteArrayToInt(byteValue).ToString();
                                    break;
                                case "WORD":
                                    byteValue = configData.Skip(startIndexForParam + 13).Take(param.Size).ToArray();
                                    param.Value = ByteArrayToInt(byteValue).ToString();
                                    break;
                                case "DWORD":
                                    byteValue = configData.Skip(startIndexForParam + 13).Take(param.Size).ToArray();
                                    param.Value = ByteArrayToInt(byteValue).ToString();
                                    break;
                                case "INT":
                                    byteValue = configData.Skip(startIndexForParam + 13).Take(param.Size).ToArray();
                                    param.Value = ByteArrayToInt(byteValue).ToString();
                                    break;
                                case "DINT":
                                    byteValue = configData.Skip(startIndexForParam + 13).Take(param.Size).ToArray();
                                    param.Value = ByteArrayToInt(byteValue).ToString();
                                    break;
                                case "REAL":
                                    byteValue = configData.Skip(startIndexForParam + 13).Take(param.Size).ToArray();
                                    param.Value = BitConverter.ToSingle(byteValue, 0).ToString();
                                    break;
                                case "STRING":
                                    byteValue = configData.Skip(startIndexForParam + 13).Take(param.Size).ToArray();
                                    param.Value = ByteArrayToInt(byteValue).ToString();
                                    break;
                                case "BYTEARRAY":
                                    byteValue = configData.Skip(startIndexForParam + 13).Take(param.Size).ToArray();
                                    param.Value = ByteArrayToInt(byteValue).ToString();
                                    break;
                                case "ARRAY_OF_BYTE":
                                    byteValue = configData.Skip(startIndexForParam + 13).Take(param.Size).ToArray();
                                    // ARRAY_OF_BYTE is rendered as space-separated numbers, with
                                    // positions 5, 7 and 10 read as two-byte values; twelve value
                                    // bytes give nine numbers.
                                    param.Value = ByteArrayToArrayOfByte(byteValue).ToString();
                                    break;
                                default:
                                    throw new ArgumentNullException();
                            }

                            startIndexForParam = startIndexForParam + 13 + param.Size;
                            moduleHeader.Parameters.Add(param);
                        }

                        // The channel count sits four bytes past the last parameter, as in the
                        // header record.
                        int noOfChannels = ByteArrayToInt(configData.Skip(startIndexForParam + 4).Take(2).ToArray());
                        int ioModuleCountPaginationByte = ByteArrayToInt(configData.Skip(startIndexForParam + 6).Take(2).ToArray());

                        // Channel records begin eight bytes past the end of the last parameter.
                        startIndexForParam = startIndexForParam + 8;

                        moduleHeader.ProcessDataChannels = new List<Channel>();

                        for (int channelNumber = 0; channelNumber < noOfChannels; channelNumber++)
                        {
                            EnsureInRange(configData, startIndexForParam, 1);

                            Channel c = new Channel();

                            var modulePListChannelType = ByteArrayToString(configData.Skip(startIndexForParam).Take(1).ToArray());

                            // A channel that doesn't start with "C" ends the whole method. This
                            // module is not added, no later module is read, and modules already in
                            // IOModules stay.
                            if (modulePListChannelType != "C")
                            {
                                return;
                            }

                            var channelId = configData.Skip(startIndexForParam + 1).Take(4).ToArray();
                            c.Id = ByteArrayToInt(channelId);

                            var channel_Dir = configData.Skip(startIndexForParam + 7).Take(4).ToArray();
                            c.Direction = ByteArrayToInt(channel_Dir);

                            var d_dataType = configData.Skip(startIndexForParam + 11).Take(2).ToArray();
                            int dType = ByteArrayToInt(d_dataType);
                            // Channels here also accept 9 (BYTEARRAY) and 0x104 (ARRAY_OF_WORD);
                            // any other unknown code throws.
                            switch (dType)
                            {
                                case 0: c.DataType = ChannelAndParameterDataType.BOOL.ToString(); break;
                                case 2: c.DataType = ChannelAndParameterDataType.BYTE.ToString(); break;
                                case 3: c.DataType = ChannelAndParameterDataType.WORD.ToString(); break;
                                case 4: c.DataType = ChannelAndParameterDataType.INT.ToString(); break;
                                case 5: c.DataType = ChannelAndParameterDataType.DWORD.ToString(); break;
                                case 6: c.DataType = ChannelAndParameterDataType.DINT.ToString(); break;
                                case 7: c.DataType = ChannelAndParameterDataType.REAL.ToString(); break;
                                case 8: c.DataType = ChannelAndParameterDataType.STRING.ToString(); break;
                                case 9: c.DataType = ChannelAndParameterDataType.BYTEARRAY.ToString(); break;
                                case 0x104: c.DataType = ChannelAndParameterDataType.ARRAY_OF_WORD.ToString(); break;
                                default:
                                    throw new ArgumentNullException();
                            }

                            var bitOffset = configData.Skip(startIndexForParam + 13).Take(4).ToArray();
                            c.ChannelBitOffset = ByteArrayToInt(bitOffset);

                            var wordoffset = configData.Skip(startIndexForParam + 17).Take(4).ToArray();
                            c.ChannelWordOffset = ByteArrayToInt(wordoffset);


                            startIndexForParam = startIndexForParam + 23;
                            moduleHeader.ProcessDataChannels.Add(c);
                        }

                        // The next module record starts right after this one's last channel.
                        startIndexForModule = startIndexForParam;

                    }
                    else
                    {
                        // Without the marker the parse stops. Earlier modules stay in IOModules
                        // and the current one is dropped.
                        return;
                    }
                    header.IOModules.Add(moduleHeader);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Gets the IO module for configured modules.
        /// </summary>
        /// <param name="configData"></param>
        /// <param name="startIndexForModule"></param>
        /// <returns></returns>
        public static IOModule BuildBaseRackIOModuleFromConfiguration(byte[] configData, ref int startIndexForModule)
        {
            try
            {
                IOModule moduleHeader = new IOModule();

                var type = ByteArrayToString(configData.Skip(startIndexForModule).Take(1).ToArray());

                // Same record layout and 33-byte rebase as in
                // BuildBaseRackHeaderFromConfiguration. The ref cursor tells
                // CreateProjectFromConfiguration where the next module record starts.
                var orderingCode = configData.Skip(startIndexForModule + 1).Take(16).ToArray();
                moduleHeader.OrderingCode = ByteArrayToString(orderingCode);

                var userName = configData.Skip(startIndexForModule + 18).Take(33).ToArray();
                moduleHeader.UserName = ByteArrayToString(userName);

                var moduleNumber = configData.Skip(startIndexForModule + 51).Take(2).ToArray();
                moduleHeader.Position = Convert.ToInt32(ByteArrayToInt(moduleNumber));

                startIndexForModule = startIndexForModule + 33;

                var moduleType = configData.Skip(startIndexForModule + 20).Take(2).ToArray();
                moduleHeader.ModuleType = ByteArrayToInt(moduleType);

                var majorVersion = ByteArrayToInt(configData.Skip(startIndexForModule + 22).Take(1).ToArray());
                var minorVersion = ByteArrayToInt(configData.Skip(startIndexForModule + 23).Take(1).ToArray());
                var buildVersion = ByteArrayToInt(configData.Skip(startIndexForModule + 24).Take(1).ToArray());
                var revision = ByteArrayToInt(configData.Skip(startIndexForModule + 25).Take(1).ToArray());

                moduleHeader.VersionInfo = VersionJoiner(majorVersion, minorVersion, buildVersion, revision);

                var driver = configData.Skip(startIndexForModule + 26).Take(1).ToArray();
                moduleHeader.DeviceDriverUsed = ByteArrayToInt(driver);

                var deviceAddr = configData.Skip(startIndexForModule + 27).Take(4).ToArray();
                moduleHeader.SlotNo = (ByteArrayToInt(deviceAddr));

                var definedMethod = configData.Skip(startIndexForModule + 31).Take(1).ToArray();
                moduleHeader.ModuleDefinedWithStructure = ByteArrayToInt(definedMethod);

                moduleHeader.DeviceMemoryInfo = new List<DeviceMemoryType>();

                var xBit = new DeviceMemoryType();
                var xWord = new DeviceMemoryType();
                var yBit = new DeviceMemoryType();
                var yWord = new DeviceMemoryType();
                var sb = new DeviceMemoryType();

                var xBit_Offset = configData.Skip(startIndexForModule + 32).Take(4).ToArray();
                xBit.Offset = ByteArrayToInt(xBit_Offset);

                var xBit_Size = configData.Skip(startIndexForModule + 36).Take(4).ToArray();
                xBit.Size = ByteArrayToInt(xBit_Size);
                xBit.Name = "Input Bit data (IX)";

                var xWord_Offset = configData.Skip(startIndexForModule + 40).Take(4).ToArray();
                xWord.Offset = ByteArrayToInt(xWord_Offset);

                var xWord_Size = configData.Skip(startIndexForModule + 44).Take(4).ToArray();
                xWord.Size = ByteArrayToInt(xWord_Size);
                xWord.Name = "Input word data (IW)";

                var yBit_Offset = configData.Skip(startIndexForModule + 48).Take(4).ToArray();
                yBit.Offset = ByteArrayToInt(yBit_Offset);

                var yBit_Size = configData.Skip(startIndexForModule + 52).Take(4).ToArray();
                yBit.Size = ByteArrayToInt(yBit_Size);
                yBit.Name = "Output Bit data (QX)";

                var yWord_Offset = configData.Skip(startIndexForModule + 56).Take(4).ToArray();
                yWord.Offset = ByteArrayToInt(yWord_Offset);

                var yWord_Size = configData.Skip(startIndexForModule + 60).Take(4).ToArray();
                yWord.Size = ByteArrayToInt(yWord_Size);
                yWord.Name = "Output word data (QW)";
                // The four input/output areas are added before the marker test, so a record
                // without the marker still yields a module with these four entries but without a
                // status-byte area, parameters or channels.
                moduleHeader.DeviceMemoryInfo.Add(xBit);
                moduleHeader.DeviceMemoryInfo.Add(xWord);
                moduleHeader.DeviceMemoryInfo.Add(yBit);
                moduleHeader.DeviceMemoryInfo.Add(yWord);

                int paginationByte = ByteArrayToInt(configData.Skip(startIndexForModule + 64).Take(2).ToArray());


                // Only the marker 0xAAAA at +64..65 lets the status bytes, parameter list and
                // channel list be read.
                if (paginationByte == 0xAAAA)
                {
                    var sb_Offset = configData.Skip(startIndexForModule + 66).Take(4).ToArray();
                    sb.Offset = ByteArrayToInt(sb_Offset);

                    var sb_Size = configData.Skip(startIndexForModule + 70).Take(2).ToArray();
                    sb.Size = ByteArrayToInt(sb_Size);
                    sb.Name = "Status Bytes (SB)";
                    moduleHeader.DeviceMemoryInfo.Add(sb);

                    int noOfParam = ByteArrayToInt(configData.Skip(startIndexForModule + 72).Take(2).ToArray());

                    int startIndexForParam = startIndexForModule + 74;

                    moduleHeader.Parameters = new List<Parameter>();

                    for (int paramNumber = 0; paramNumber < noOfParam; paramNumber++)
                    {
                        EnsureInRange(configData, startIndexForParam, 13);

                        Parameter param = new Parameter();

                        var index = configData.Skip(startIndexForParam + 2).Take(2).ToArray();
                        param.Index = ByteArrayToInt(index);

                        var subIndex = configData.Skip(startIndexForParam + 1).Take(1).ToArray();
                        param.SubIndex = Convert.ToUInt16(ByteArrayToInt(subIndex));

                        if (!Constants.IsGxWorksProjectUploaded)
                        {
                            var paramNo = configData.Skip(startIndexForParam + 4).Take(2).ToArray();
                            param.Number = ByteArrayToInt(paramNo);
                        }

                        var access = configData.Skip(startIndexForParam + 6).Take(1).ToArray();
                        param.Access = ByteArrayToInt(access);


                        var d_Type = configData.Skip(startIndexForParam + 7).Take(2).ToArray();
                        int dataType = ByteArrayToInt(d_Type);

                        // Only codes 0 and 2..8 are known in this builder; anything else throws
                        // ArgumentNullException.
                        switch (dataType)
                        {
                            case 0: param.DataType = ChannelAndParameterDataType.BOOL.ToString(); break;
                            case 2: param.DataType = ChannelAndParameterDataType.BYTE.ToString(); break;
                            case 3: param.DataType = ChannelAndParameterDataType.WORD.ToString(); break;
                            case 4: param.DataType = ChannelAndParameterDataType.INT.ToString(); break;
                            case 5: param.DataType = ChannelAndParameterDataType.DWORD.ToString(); break;
                            case 6: param.DataType = ChannelAndParameterDataType.DINT.ToString(); break;
                            case 7: param.DataType = ChannelAndParameterDataType.REAL.ToString(); break;
                            case 8: param.DataType = ChannelAndParameterDataType.STRING.ToString(); break;
                            default:
                                throw new ArgumentNullException();
                        }

                        var size = configData.Skip(startIndexForParam + 9).Take(4).ToArray();
                        param.Size = ByteArrayToInt(size);
                        EnsureInRange(configData, startIndexForParam + 13, param.Size);

                        byte[] byteValue = new byte[10];

                        // The default throws, so a parameter whose type text matches no case
                        // aborts the upload.
                        switch (param.DataType)
                        {
                            case "Bool":
                                byteValue = configData.Skip(startIndexForParam + 13).Take(param.Size).ToArray();
                                param.Value = ByteArrayToInt(byteValue).ToString();
                                break;
                            case "BYTE":
                                byteValue = configData.Skip(startIndexForParam + 13).Take(param.Size).ToArray();
                                param.Value = ByteArrayToInt(byteValue).ToString();
                                break;
                            case "WORD":
                                byteValue = configData.Skip(startIndexForParam + 13).Take(param.Size).ToArray();
                                param.Value = ByteArrayToInt(byteValue).ToString();
                                break;
                            case "DWORD":
                                byteValue = configData.Skip(startIndexForParam + 13).Take(param.Size).ToArray();
                                param.Value = ByteArrayToInt(byteValue).ToString();
                                break;
                            case "INT":
                                byteValue = configData.Skip(startIndexForParam + 13).Take(param.Size).ToArray();
                                param.Value = ByteArrayToInt(byteValue).ToString();
                                break;
                            case "DINT":
                                byteValue = configData.Skip(startIndexForParam + 13).Take(param.Size).ToArray();
                                param.Value = ByteArrayToInt(byteValue).ToString();
                                break;
                            case "REAL":
                                byteValue = configData.Skip(startIndexForParam + 13).Take(param.Size).ToArray();
                                param.Value = BitConverter.ToSingle(byteValue, 0).ToString();
                                break;
                            case "STRING":
                                byteValue = configData.Skip(startIndexForParam + 13).Take(param.Size).ToArray();
                                param.Value = ByteArrayToInt(byteValue).ToString();
                                break;
                            default:
                                throw new ArgumentNullException();
                        }

                        startIndexForParam = startIndexForParam + 13 + param.Size;
                        moduleHeader.Parameters.Add(param);
                    }

                    int noOfChannels = ByteArrayToInt(configData.Skip(startIndexForParam + 4).Take(2).ToArray());
                    int ioModuleCountPaginationByte = ByteArrayToInt(configData.Skip(startIndexForParam + 6).Take(2).ToArray());

                    startIndexForParam = startIndexForParam + 8;

                    moduleHeader.ProcessDataChannels = new List<Channel>();

                    for (int channelNumber = 0; channelNumber < noOfChannels; channelNumber++)
                    {
                        EnsureInRange(configData, startIndexForParam, 1);

                        Channel c = new Channel();

                        var modulePListChannelType = ByteArrayToString(configData.Skip(startIndexForParam).Take(1).ToArray());

                        // A channel without the "C" type character ends the record early, and the
                        // module is returned with the channels read so far.
                        if (modulePListChannelType != "C")
                        {
                            return moduleHeader;
                        }

                        var channelId = configData.Skip(startIndexForParam + 1).Take(4).ToArray();
                        c.Id = ByteArrayToInt(channelId);

                        var channel_Dir = configData.Skip(startIndexForParam + 7).Take(4).ToArray();
                        c.Direction = ByteArrayToInt(channel_Dir);

                        var d_dataType = configData.Skip(startIndexForParam + 11).Take(2).ToArray();
                        int dType = ByteArrayToInt(d_dataType);
                        switch (dType)
                        {
                            case 0: c.DataType = ChannelAndParameterDataType.BOOL.ToString(); break;
                            case 2: c.DataType = ChannelAndParameterDataType.BYTE.ToString(); break;
                            case 3: c.DataType = ChannelAndParameterDataType.WORD.ToString(); break;
                            case 4: c.DataType = ChannelAndParameterDataType.INT.ToString(); break;
                            case 5: c.DataType = ChannelAndParameterDataType.DWORD.ToString(); break;
                            case 6: c.DataType = ChannelAndParameterDataType.DINT.ToString(); break;
                            case 7: c.DataType = ChannelAndParameterDataType.REAL.ToString(); break;
                            case 8: c.DataType = ChannelAndParameterDataType.STRING.ToString(); break;
                            default:
                                throw new ArgumentNullException();
                        }

                        var bitOffset = configData.Skip(startIndexForParam + 13).Take(4).ToArray();
                        c.ChannelBitOffset = ByteArrayToInt(bitOffset);

                        var wordoffset = configData.Skip(startIndexForParam + 17).Take(4).ToArray();
                        c.ChannelWordOffset = ByteArrayToInt(wordoffset);

                        startIndexForParam = startIndexForParam + 23;
                        moduleHeader.ProcessDataChannels.Add(c);
                    }

                    // The cursor is written back only here, so the caller continues at the end of
                    // this record's channel list.
                    startIndexForModule = startIndexForParam;
                    return moduleHeader;
                }

                return moduleHeader;
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion

        #region Configuration Validation

        /// <summary>
        /// Compares the  S D F start tag.
        /// </summary>
        /// <param name="configDataReceived">The configuration data received.</param>
        /// <returns></returns>
        public static bool CompareConfigStartTag(byte[] configDataReceived)
        {
            if (Decompiler.ByteArrayToString(configDataReceived.Take(9).ToArray()) == "IXRIFENConfg".Substring(0, 9))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares the signature.
        /// </summary>
        /// <param name="configDataReceived">The configuration data received.</param>
        /// <returns></returns>
        public static bool CompareSignature(byte[] configDataReceived)
        {
            if (Decompiler.ByteArrayToInt(configDataReceived.Skip(configDataReceived.Length - 2).Take(2).ToArray()) == 0xA55A)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares the size of the file.
        /// </summary>
        /// <param name="configDataReceived">The configuration data received.</param>
        /// <returns></returns>
        public static bool CompareFileSize(byte[] configDataReceived)
        {
            int actualSize = 0;
            // The stored size excludes the two-byte signature at the end, so a 1000-byte image
            // must carry 998 in bytes 14..17.
            int expectedSize = configDataReceived.Length - 2;
            actualSize = Decompiler.ByteArrayToInt(configDataReceived.Skip(14).Take(4).ToArray());
            if (expectedSize == actualSize)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares the checksum.
        /// </summary>
        /// <param name="configDataReceived">The configuration data received.</param>
        /// <returns></returns>
        public static bool CompareChecksum(byte[] configDataReceived)
        {
            List<byte> itemsForChecksum = new List<byte>();
            int expected = 0;
            // The checksum covers bytes 0..21 and 26..Length-3, leaving out the four-byte checksum
            // field at 22..25 and the two signature bytes.
            itemsForChecksum.AddRange(configDataReceived.Take(22));
            // Skip(0x1A) starts at 26, and Take(Length - 28) stops two bytes short of the end; for
            // a 100-byte image, bytes 26..97 are summed.
            itemsForChecksum.AddRange(configDataReceived.Skip(0x1A).Take(configDataReceived.Length - 28));
            int arrayTotal = 0;
            foreach (var i in itemsForChecksum)
            {
                arrayTotal += i;
            }
            // The expected value is 256 minus the byte sum modulo 256: a sum of 4660 gives 4660 %
            // 256 = 52 and 256 - 52 = 204. When the sum is a multiple of 256, the computed value
            // is 256.
            int checksum = arrayTotal % 256;
            int expectedChecksum = (256 - checksum);
            // The stored checksum is the four-byte field at 22..25, compared as one whole integer.
            expected = Decompiler.ByteArrayToInt(configDataReceived.Skip(22).Take(4).ToArray());
            if (expectedChecksum == expected)
            {
                return true;
            }
            return false;
        }

        #endregion Configuration Validation

        #region Helper methods - Data conversion

        /// <summary>
        /// Ensures that the given range lies within the configuration data.
        /// </summary>
        private static void EnsureInRange(byte[] configData, int offset, int length)
        {
            // Written as offset > Length - length instead of offset + length > Length, so the test
            // cannot overflow int. With Length 100, offset 90 and length 13, 90 > 87 throws. A
            // zero length at offset == Length passes.
            if (offset < 0 || length < 0 || offset > configData.Length - length)
            {
                throw new ArgumentOutOfRangeException(nameof(configData));
            }
        }

        /// <summary>
        /// Converts a byte array parameter value into a space separated list of numbers.
        /// Positions 5, 7 and 10 hold two byte values.
        /// </summary>
        /// <param name="ba">The byte array.</param>
        /// <returns></returns>
        public static string ByteArrayToArrayOfByte(byte[] ba)
        {
            string result = string.Empty;
            for (int i = 0; i < ba.Length; i++)
            {
                // At 5, 7 and 10 two bytes form one little-endian value and i++ skips the second
                // byte. Twelve bytes give b0 b1 b2 b3 b4 (b5,b6) (b7,b8) b9 (b10,b11), nine
                // numbers. The byte after each of these positions must exist, or Array.Copy throws
                // ArgumentException.
                if (i == 5 || i == 7 || i == 10)
                {
                    byte[] twoBytes = new byte[2];
                    Array.Copy(ba, i, twoBytes, 0, 2);
                    result = result + ByteArrayToInt(twoBytes).ToString() + " ";
                    i++;
                }
                else
                {
                    byte[] oneByte = new byte[1];
                    Array.Copy(ba, i, oneByte, 0, 1);
                    result = result + ByteArrayToInt(oneByte).ToString() + " ";
                }
            }
            // Drops the trailing space; an empty input returns an empty string.
            if (result.Length > 0)
            {
                result = result.Substring(0, result.Length - 1);
            }
            return result;
        }

        /// <summary>
        /// Converts an ASCII byte array to a string without null characters.
        /// </summary>
        /// <param name="ba">The byte array.</param>
        /// <returns></returns>
        public static string ByteArrayToString(byte[] ba)
        {
            // Encoding.ASCII maps bytes above 0x7F to '?', and every NUL is removed, not just the
            // trailing padding, so "AB\0\0" becomes "AB".
            return Encoding.ASCII.GetString(ba).Replace("\0", string.Empty);
        }

        /// <summary>
        /// Converts a little endian byte array of up to four bytes to an integer.
        /// </summary>
        /// <param name="ba">The byte array.</param>
        /// <returns></returns>
        public static int ByteArrayToInt(byte[] ba)
        {
            // Shorter arrays are zero-padded at the high end, so {0x34, 0x12} gives 0x1234 = 4660
            // and an empty array gives 0. Longer arrays use only their first four bytes, and byte
            // order follows BitConverter, meaning the machine's endianness. A set top bit in the
            // fourth byte gives a negative result.
            if (ba.Length < 4)
            {
                byte[] padded = new byte[4];
                ba.CopyTo(padded, 0);
                return BitConverter.ToInt32(padded, 0);
            }
            return BitConverter.ToInt32(ba, 0);
        }

        /// <summary>
        /// Converts a little endian byte array of up to eight bytes to a number.
        /// </summary>
        /// <param name="ba">The byte array.</param>
        /// <returns></returns>
        public static double ByteArrayToDouble(byte[] ba)
        {
            // Same padding rule with eight bytes. The bytes are read as a signed 64-bit integer
            // and widened to double, not decoded as an IEEE double.
            if (ba.Length < 8)
            {
                byte[] padded = new byte[8];
                ba.CopyTo(padded, 0);
                return BitConverter.ToInt64(padded, 0);
            }
            return BitConverter.ToInt64(ba, 0);
        }

        /// <summary>
        /// Joins the version parts in reverse order.
        /// </summary>
        public static string VersionJoiner(int major, int minor, int build, int revision)
        {
            return revision.ToString() + "." + build.ToString() + "." + minor.ToString() + "." + major.ToString();
        }

        /// <summary>
        /// Joins the IP address parts.
        /// </summary>
        public static string IPAddressJoiner(int first, int second, int third, int fourth)
        {
            // Parts are joined in argument order, unlike VersionJoiner.
            return first.ToString() + "." + second.ToString() + "." + third.ToString() + "." + fourth.ToString();
        }

        /// <summary>
        /// Get the decompiled force values.
        /// </summary>
        /// <param name="forceValueData">The force value data.</param>
        /// <returns>result</returns>
        internal static List<ChannelModel> GetDecompiledForceValues(byte[] forceValueData)
        {
            // After a leading count byte, each force record is 14 bytes: +0 type (bit or word),
            // +1..4 offset, +5 not read, +6..9 force value bytes, +10..13 mask.
            int PlistChannelOffsetCount = 14;
            List<ChannelModel> result = new List<ChannelModel>();

            try
            {
                // Null or empty input returns an empty list.
                if (forceValueData != null && forceValueData.Length != 0)
                {
                    int count = Convert.ToInt32(forceValueData[0]);
                    byte[] forceValuesArray = forceValueData.Skip(1).ToArray();

                    // The length after the count byte must be a multiple of 14; a 29-byte input
                    // passes as two records, a 30-byte one throws.
                    if (forceValuesArray == null || forceValuesArray.Length % PlistChannelOffsetCount != 0)
                    {
                        throw new Exception("Force value Data Invalid.");
                    }
                    // The count byte only gates the loop; the number of records comes from the
                    // length, so a count of 1 with two records still yields two channels.
                    if (count > 0 && forceValuesArray != null && forceValuesArray.Length != 0)
                    {
                        for (int i = 0; i < forceValuesArray.Length; i = i + PlistChannelOffsetCount)
                        {
                            Channel channel = new Channel();

                            List<byte> writeForceValueOffsetBit = forceValuesArray.Skip(i).Take(PlistChannelOffsetCount).ToList();
                            byte type = writeForceValueOffsetBit[0];
                            byte[] bitOffset = writeForceValueOffsetBit.Skip(1).Take(4).ToArray();
                            // Type bytes other than bit or word set neither Type nor an offset on
                            // the channel.
                            switch (type)
                            {
                                case (byte)PLCDataType.Bit:
                                    channel.Type = ChannelType.Bit.ToString();
                                    channel.ChannelBitOffset = ByteArrayToInt(bitOffset);
                                    break;

                                case (byte)PLCDataType.Word:
                                    channel.Type = ChannelType.Word.ToString();
                                    channel.ChannelWordOffset = ByteArrayToInt(bitOffset);
                                    break;

                                default:
                                    break;
                            }
                            byte[] forceValues = writeForceValueOffsetBit.Skip(6).Take(4).ToArray();
                            ChannelModel chan = new ChannelModel(channel);
                            // The offset is copied onto the model again according to its type
                            // string, compared case-insensitively.
                            if (chan.Type.ToLower() == ChannelType.Bit.ToString().ToLower())
                            {
                                chan.ChannelBitOffset = channel.ChannelBitOffset;
                            }
                            else if (chan.Type.ToLower() == ChannelType.Word.ToString().ToLower())
                            {
                                chan.ChannelWordOffset = channel.ChannelWordOffset;
                            }

                            // Force value bytes are kept raw; how they are read depends on the
                            // channel type.
                            chan.ForceValueBytes = forceValues;
                            byte[] maskBytesArray = writeForceValueOffsetBit.Skip(10).Take(4).ToArray();

                            if (maskBytesArray != null)
                            {
                                // The mask is kept both as an int and as a 32-bit BitArray.
                                // BitArray puts bit 0 of the first byte at index 0, so mask bytes
                                // 01 00 00 80 set indices 0 and 31 and give WrittenMask
                                // -2147483647.
                                chan.WrittenMask = ByteArrayToInt(maskBytesArray);
                                chan.WrittenMaskBits = new BitArray(maskBytesArray);
                            }
                            // A fresh all-false 32-bit MaskBits and a PendingMask of 0 start the
                            // channel with no pending edits, and ForceValueDetectedOnHeader marks
                            // it as produced by this decode.
                            chan.MaskBits = new BitArray(32);
                            chan.PendingMask = 0;
                            chan.ForceValueDetectedOnHeader = true;
                            result.Add(chan);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }

        /// <summary>
        /// Decompiles and gets the write paramter status as dictionary
        /// </summary>
        /// <param name="numberOfParameters">Number of parameters sent</param>
        /// <param name="statusData">Status data</param>
        private static void DecompileOnlineWriteParameterStatus(int numberOfParameters, byte[] statusData)
        {
            if (statusData == null)
            {
                throw new ArgumentNullException("statusData");
            }
        }
        /// <summary>
        /// Check if write parameter complete
        /// </summary>
        /// <param name="numberOfParameters">Number of parameters sent</param>
        /// <param name="statusData">Status data</param>
        public static bool CheckWriteParameterComplete(int numberOfParameters, byte[] statusData)
        {
            if (statusData == null)
            {
                // Any status byte equal to 2 returns true; an empty array returns false, and null
                // throws ArgumentNullException.
                throw new ArgumentNullException("statusData");
            }
            return statusData.Any(b => b == 2);
        }
        /// <summary>
        /// Decodes a count byte followed by 11-byte records: +0 module number, +2 sub-index, +3..4
        /// parameter index (low byte first), +5 size, +6..9 value as Int32, +10 write state; +1 is
        /// not read. Pairs are keyed by module number, so several parameters of one module sit side
        /// by side.
        /// </summary>
        internal static List<KeyValuePair<int, ParameterModel>> GetOnlineWrittenParameters(byte[] paramData)
        {
            int PlistParameterOffsetCount = 11;
            List<KeyValuePair<int, ParameterModel>> result = new List<KeyValuePair<int, ParameterModel>>();

            try
            {
                if (paramData != null && paramData.Length != 0)
                {
                    // Read status for all devices and module assemblies
                    int count = Convert.ToInt32(paramData[0]);

                    byte[] paramDataForWriteParameters = paramData.Skip(1).ToArray();

                    // The length after the count byte must be a multiple of 11, or the whole
                    // decode throws and nothing is returned.
                    if (paramDataForWriteParameters == null || paramDataForWriteParameters.Length % PlistParameterOffsetCount != 0)
                    {
                        throw new Exception("Parameter Data Invalid.");
                    }

                    // As with force values, the count only gates the loop and the record count
                    // comes from the length.
                    if (count > 0 && paramDataForWriteParameters != null && paramDataForWriteParameters.Length != 0)
                    {
                        for (int i = 0; i < paramDataForWriteParameters.Length; i = i + PlistParameterOffsetCount)
                        {
                            Parameter paramater = new Parameter();

                            List<byte> paramDataResult = paramDataForWriteParameters.Skip(i).Take(PlistParameterOffsetCount).ToList();

                            int moduleNo = Convert.ToInt32(paramDataResult[0]);
                            byte[] bytesAfterParameterIndexDataArray = paramDataResult.Skip(1).Take(4).ToArray();

                            // The two reversals pick record bytes 3 and 4 as the index: bytes 1..4
                            // = 00 05 00 11 reverse to 11 00 05 00, the first two reverse again to
                            // 00 11, giving 0x1100, and reversed position 2 gives sub-index 5.
                            Array.Reverse(bytesAfterParameterIndexDataArray);
                            byte[] bytesParameterIndex = bytesAfterParameterIndexDataArray.Skip(0).Take(2).ToArray();
                            Array.Reverse(bytesParameterIndex);
                            // The index is a signed 16-bit value, so a high byte of 0x80 or more
                            // gives a negative index.
                            short parameterIndex = BitConverter.ToInt16(bytesParameterIndex, 0);
                            ushort parameterSubIndex = Convert.ToUInt16(bytesAfterParameterIndexDataArray[2]);

                            paramater.Index = parameterIndex;
                            paramater.SubIndex = parameterSubIndex;
                            paramater.Size = Convert.ToInt32(paramDataResult[5]);

                            // The value always takes four bytes, whatever the size byte says, and
                            // is kept as decimal text for both the model value and OnlineValue.
                            int parameterDataInt = BitConverter.ToInt32(paramDataResult.Skip(6).Take(4).ToArray(), 0);
                            int valueWriteState = Convert.ToInt32(paramDataResult[10]);

                            ParameterModel param = new ParameterModel(paramater, false, parameterDataInt.ToString());
                            param.OnlineValue = parameterDataInt.ToString();
                            // The state byte is cast straight to WriteValueState; a number with no
                            // named member is kept as a raw enum value without error.
                            param.ParameterOnlineState = (WriteValueState)valueWriteState;
                            result.Add(new KeyValuePair<int, ParameterModel>(moduleNo, param));
                        }
                    }
                }

            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }

        /// <summary>
        /// Process slot diagnostics S01
        /// </summary>
        public static ObservableCollection<DiagnosticInfo> ProcessSlotDiagnotics(byte[] slotDiagnosticBytes,
            MemoryType slotDiagnosticInformation, HeaderModel header, int slotDiagnosticMaxSize,
            ObservableCollection<DiagnosticInfo> diagnosticInfoList)
        {
            // Counts the modules with an ID already decoded; each of them owns the next
            // slotDiagnosticMaxSize block after the header's block at 0.
            int MethodOffset = 0;

            // Null or empty input returns the given list untouched, keeping its previous entries.
            if (slotDiagnosticBytes == null || slotDiagnosticBytes.Length == 0)
            {
                return diagnosticInfoList;
            }



            try
            {
                DiagnosticInfo diagnosticInfo = new DiagnosticInfo();

                diagnosticInfo.SlotNo = "0";

                HeaderModel p_header;

                // An exact runtime type test: only a BaseRackModel itself, not a subclass,
                // switches to the primary header's diagnostic list, which then drives the header
                // and every module entry.
                if (header.GetType().Equals(typeof(BaseRackModel)))
                {
                    p_header = ((BaseRackModel)header).PrimaryHeader;
                }
                else
                {
                    p_header = header;
                }

                // Each diagnostic parameter is matched by exact name and read from DiagOffset
                // inside block 0; a name that matches no branch sets nothing.
                foreach (DiagnosticParameter parameter in p_header.SlotDiagnosticList)
                {
                    if (parameter.Name.ToString() == "Vendor")
                    {
                        byte[] vendorBytes = slotDiagnosticBytes.Skip(parameter.DiagOffset).Take(parameter.Size).ToArray();
                        // Numeric mapping: WORD as Int16, DWORD as Int32, INT as UInt16, DINT as
                        // UInt32, STRING as UTF-8 with NULs removed, BYTE as the first byte; other
                        // types leave the field unset. Fewer bytes than a conversion needs make
                        // BitConverter throw ArgumentException.
                        if (parameter.DataType.ToLower() == ChannelAndParameterDataType.WORD.ToString().ToLower())
                        {
                            diagnosticInfo.Vendor = BitConverter.ToInt16(vendorBytes, 0).ToString();
                        }
                        else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.DWORD.ToString().ToLower())
                        {
                            diagnosticInfo.Vendor = BitConverter.ToInt32(vendorBytes, 0).ToString();
                        }
                        else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.INT.ToString().ToLower())
                        {
                            diagnosticInfo.Vendor = BitConverter.ToUInt16(vendorBytes, 0).ToString();
                        }
                        else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.DINT.ToString().ToLower())
                        {
                            diagnosticInfo.Vendor = BitConverter.ToUInt32(vendorBytes, 0).ToString();
                        }
                        else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.STRING.ToString().ToLower())
                        {
                            var value = Encoding.UTF8.GetString(vendorBytes);
                            diagnosticInfo.Vendor = value.Replace("\0", string.Empty);
                        }
                        else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.BYTE.ToString().ToLower())
                        {
                            diagnosticInfo.Vendor = Convert.ToInt32(vendorBytes[0]).ToString();
                        }
                    }
                    else if (parameter.Name.ToString() == "Configured module")
                    {
                        byte[] configuredBytes = slotDiagnosticBytes.Skip(parameter.DiagOffset).Take(parameter.Size).ToArray();
                        if (parameter.DataType.ToLower() == ChannelAndParameterDataType.WORD.ToString().ToLower())
                        {
                            diagnosticInfo.ConfiguredModule = BitConverter.ToInt16(configuredBytes, 0).ToString();
                        }
                        else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.DWORD.ToString().ToLower())
                        {
                            diagnosticInfo.ConfiguredModule = BitConverter.ToInt32(configuredBytes, 0).ToString();
                        }
                        else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.INT.ToString().ToLower())
                        {
                            diagnosticInfo.ConfiguredModule = BitConverter.ToUInt16(configuredBytes, 0).ToString();
                        }
                        else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.DINT.ToString().ToLower())
                        {
                            diagnosticInfo.ConfiguredModule = BitConverter.ToUInt32(configuredBytes, 0).ToString();
                        }
                        else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.STRING.ToString().ToLower())
                        {
                            var value = Encoding.UTF8.GetString(configuredBytes);
                            diagnosticInfo.ConfiguredModule = value.Replace("\0", string.Empty);
                        }
                        else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.BYTE.ToString().ToLower())
                        {
                            diagnosticInfo.ConfiguredModule = Convert.ToInt32(configuredBytes[0]).ToString();
                        }
                    }
                    else if (parameter.Name.ToString() == "Present Module")
                    {
                        byte[] presentBytes = slotDiagnosticBytes.Skip(parameter.DiagOffset).Take(parameter.Size).ToArray();
                        if (parameter.DataType.ToLower() == ChannelAndParameterDataType.WORD.ToString().ToLower())
                        {
                            diagnosticInfo.PresentdModule = BitConverter.ToInt16(presentBytes, 0).ToString();
                        }
                        else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.DWORD.ToString().ToLower())
                        {
                            diagnosticInfo.PresentdModule = BitConverter.ToInt32(presentBytes, 0).ToString();
                        }
                        else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.INT.ToString().ToLower())
                        {
                            diagnosticInfo.PresentdModule = BitConverter.ToUInt16(presentBytes, 0).ToString();
                        }
                        else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.DINT.ToString().ToLower())
                        {
                            diagnosticInfo.PresentdModule = BitConverter.ToUInt32(presentBytes, 0).ToString();
                        }
                        else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.STRING.ToString().ToLower())
                        {
                            var value = Encoding.UTF8.GetString(presentBytes);
                            diagnosticInfo.PresentdModule = value.Replace("\0", string.Empty);
                        }
                        else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.BYTE.ToString().ToLower())
                        {
                            diagnosticInfo.PresentdModule = Convert.ToInt32(presentBytes[0]).ToString();
                        }
                    }
                    else if (parameter.Name.ToString() == "Ver. Configured Module")
                    {
                        byte[] versionBytes = slotDiagnosticBytes.Skip(parameter.DiagOffset).Take(parameter.Size).ToArray();
                        var majorVersion = ByteArrayToInt(versionBytes.Skip(0).Take(1).ToArray());
                        var minorVersion = ByteArrayToInt(versionBytes.Skip(1).Take(1).ToArray());
                        var buildVersion = ByteArrayToInt(versionBytes.Skip(2).Take(1).ToArray());
                        var revision = ByteArrayToInt(versionBytes.Skip(3).Take(1).ToArray());
                        diagnosticInfo.ConfiguredModuleVersion = VersionJoiner(majorVersion, minorVersion, buildVersion, revision);
                    }
                    else if (parameter.Name.ToString() == "Ver. Present Module")
                    {
                        byte[] versionBytes = slotDiagnosticBytes.Skip(parameter.DiagOffset).Take(parameter.Size).ToArray();
                        var majorVersion = ByteArrayToInt(versionBytes.Skip(0).Take(1).ToArray());
                        var minorVersion = ByteArrayToInt(versionBytes.Skip(1).Take(1).ToArray());
                        var buildVersion = ByteArrayToInt(versionBytes.Skip(2).Take(1).ToArray());
                        var revision = ByteArrayToInt(versionBytes.Skip(3).Take(1).ToArray());
                        diagnosticInfo.PresentModuleVersion = VersionJoiner(majorVersion, minorVersion, buildVersion, revision);
                    }
                    else if (parameter.Name.ToString() == "HW Ver.")
                    {
                        byte[] versionBytes = slotDiagnosticBytes.Skip(parameter.DiagOffset).Take(parameter.Size).ToArray();
                        var majorVersion = ByteArrayToInt(versionBytes.Skip(0).Take(1).ToArray());
                        var minorVersion = ByteArrayToInt(versionBytes.Skip(1).Take(1).ToArray());
                        var buildVersion = ByteArrayToInt(versionBytes.Skip(2).Take(1).ToArray());
                        var revision = ByteArrayToInt(versionBytes.Skip(3).Take(1).ToArray());
                        diagnosticInfo.HardwareVersion = VersionJoiner(majorVersion, minorVersion, buildVersion, revision);
                    }
                    else if (parameter.Name.ToString() == "FW Ver.")
                    {
                        byte[] versionBytes = slotDiagnosticBytes.Skip(parameter.DiagOffset).Take(parameter.Size).ToArray();
                        var majorVersion = ByteArrayToInt(versionBytes.Skip(0).Take(1).ToArray());
                        var minorVersion = ByteArrayToInt(versionBytes.Skip(1).Take(1).ToArray());
                        var buildVersion = ByteArrayToInt(versionBytes.Skip(2).Take(1).ToArray());
                        var revision = ByteArrayToInt(versionBytes.Skip(3).Take(1).ToArray());
                        diagnosticInfo.FirmwareVersion = VersionJoiner(majorVersion, minorVersion, buildVersion, revision);
                    }
                    else if (parameter.Name.ToString() == "Backplane Ver.")
                    {
                        byte[] versionBytes = slotDiagnosticBytes.Skip(parameter.DiagOffset).Take(parameter.Size).ToArray();
                        var majorVersion = ByteArrayToInt(versionBytes.Skip(0).Take(1).ToArray());
                        var minorVersion = ByteArrayToInt(versionBytes.Skip(1).Take(1).ToArray());
                        var buildVersion = ByteArrayToInt(versionBytes.Skip(2).Take(1).ToArray());
                        var revision = ByteArrayToInt(versionBytes.Skip(3).Take(1).ToArray());
                        diagnosticInfo.BackplaneBusVersion = VersionJoiner(majorVersion, minorVersion, buildVersion, revision);
                    }
                    else if (parameter.Name.ToString() == "Error")
                    {
                        byte[] errorBytes = slotDiagnosticBytes.Skip(parameter.DiagOffset).Take(parameter.Size).ToArray();

                        if (parameter.DataType.ToLower() == ChannelAndParameterDataType.WORD.ToString().ToLower())
                        {
                            diagnosticInfo.SlotErrorCode = BitConverter.ToInt16(errorBytes, 0).ToString();
                        }
                        else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.DWORD.ToString().ToLower())
                        {
                            diagnosticInfo.SlotErrorCode = BitConverter.ToInt32(errorBytes, 0).ToString();
                        }
                        else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.INT.ToString().ToLower())
                        {
                            diagnosticInfo.SlotErrorCode = BitConverter.ToUInt16(errorBytes, 0).ToString();
                        }
                        else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.DINT.ToString().ToLower())
                        {
                            diagnosticInfo.SlotErrorCode = BitConverter.ToUInt32(errorBytes, 0).ToString();
                        }
                        else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.STRING.ToString().ToLower())
                        {
                            var value = Encoding.UTF8.GetString(errorBytes);
                            diagnosticInfo.SlotErrorCode = value.Replace("\0", string.Empty);
                        }
                        else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.BYTE.ToString().ToLower())
                        {
                            diagnosticInfo.SlotErrorCode = Convert.ToInt32(errorBytes[0]).ToString();
                        }
                        // The error is shown again as four hex digits: a WORD 0x000A first becomes
                        // "10" and then "000A". A negative value such as -1 prints as "FFFFFFFF",
                        // text that is not a number becomes "0000", and an empty code stays empty.
                        int hexErrorInt;
                        if (!int.TryParse(diagnosticInfo.SlotErrorCode, out hexErrorInt))
                        {
                            hexErrorInt = 0;
                        }
                        diagnosticInfo.SlotErrorCode = (!string.IsNullOrEmpty(diagnosticInfo.SlotErrorCode) ? hexErrorInt.ToString("X4") : string.Empty);
                    }

                    // Description is set inside the loop, so it stays unset when the diagnostic
                    // list is empty.
                    diagnosticInfo.Description = header.Description;

                }

                // The list is cleared only after the header entry is fully decoded, so an
                // exception while decoding that entry leaves the caller's old entries in place.
                diagnosticInfoList.Clear();
                diagnosticInfoList.Add(diagnosticInfo);

                // One entry per module follows the header's entry, in collection order.
                for (int i = 0; i < header.IOModuleCollection.Count; i++)
                {
                    DiagnosticInfo moduleDiagnosticInfo = new DiagnosticInfo();

                    // A module without a slot number is labelled "x".
                    if (header.IOModuleCollection[i].SlotNo == null)
                    {
                        moduleDiagnosticInfo.SlotNo = "x";
                    }
                    else
                    {
                        moduleDiagnosticInfo.SlotNo = header.IOModuleCollection[i].SlotNo.ToString();
                    }

                    if (header.IOModuleCollection[i].HasID)
                    {
                        foreach (DiagnosticParameter parameter in p_header.SlotDiagnosticList)
                        {
                            if (parameter.Name.ToString() == "Vendor")
                            {
                                // A module block starts at slotDiagnosticMaxSize * (1 +
                                // MethodOffset): with size 40 and modules [with ID, without ID,
                                // with ID], the blocks read start at 40 and 80, because a module
                                // without an ID takes no block.
                                byte[] vendorBytes = slotDiagnosticBytes.Skip(slotDiagnosticMaxSize + (slotDiagnosticMaxSize * MethodOffset) + parameter.DiagOffset).Take(parameter.Size).ToArray();
                                if (parameter.DataType.ToLower() == ChannelAndParameterDataType.WORD.ToString().ToLower())
                                {
                                    moduleDiagnosticInfo.Vendor = BitConverter.ToInt16(vendorBytes, 0).ToString();
                                }
                                else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.DWORD.ToString().ToLower())
                                {
                                    moduleDiagnosticInfo.Vendor = BitConverter.ToInt32(vendorBytes, 0).ToString();
                                }
                                else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.INT.ToString().ToLower())
                                {
                                    moduleDiagnosticInfo.Vendor = BitConverter.ToUInt16(vendorBytes, 0).ToString();
                                }
                                else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.DINT.ToString().ToLower())
                                {
                                    moduleDiagnosticInfo.Vendor = BitConverter.ToUInt32(vendorBytes, 0).ToString();
                                }
                                else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.STRING.ToString().ToLower())
                                {
                                    var value = Encoding.UTF8.GetString(vendorBytes);
                                    moduleDiagnosticInfo.Vendor = value.Replace("\0", string.Empty);
                                }
                                else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.BYTE.ToString().ToLower())
                                {
                                    moduleDiagnosticInfo.Vendor = Convert.ToInt32(vendorBytes[0]).ToString();
                                }
                            }
                            else if (parameter.Name.ToString() == "Configured module")
                            {
                                byte[] configuredBytes = slotDiagnosticBytes.Skip(slotDiagnosticMaxSize + (slotDiagnosticMaxSize * MethodOffset) + parameter.DiagOffset).Take(parameter.Size).ToArray();
                                if (parameter.DataType.ToLower() == ChannelAndParameterDataType.WORD.ToString().ToLower())
                                {
                                    moduleDiagnosticInfo.ConfiguredModule = BitConverter.ToInt16(configuredBytes, 0).ToString();
                                }
                                else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.DWORD.ToString().ToLower())
                                {
                                    moduleDiagnosticInfo.ConfiguredModule = BitConverter.ToInt32(configuredBytes, 0).ToString();
                                }
                                else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.INT.ToString().ToLower())
                                {
                                    moduleDiagnosticInfo.ConfiguredModule = BitConverter.ToUInt16(configuredBytes, 0).ToString();
                                }
                                else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.DINT.ToString().ToLower())
                                {
                                    moduleDiagnosticInfo.ConfiguredModule = BitConverter.ToUInt32(configuredBytes, 0).ToString();
                                }
                                else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.STRING.ToString().ToLower())
                                {
                                    var value = Encoding.UTF8.GetString(configuredBytes);
                                    moduleDiagnosticInfo.ConfiguredModule = value.Replace("\0", string.Empty);
                                }
                                else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.BYTE.ToString().ToLower())
                                {
                                    moduleDiagnosticInfo.ConfiguredModule = Convert.ToInt32(configuredBytes[0]).ToString();
                                }
                            }
                            else if (parameter.Name.ToString() == "Present Module")
                            {
                                byte[] presentBytes = slotDiagnosticBytes.Skip(slotDiagnosticMaxSize + (slotDiagnosticMaxSize * MethodOffset) + parameter.DiagOffset).Take(parameter.Size).ToArray();
                                if (parameter.DataType.ToLower() == ChannelAndParameterDataType.WORD.ToString().ToLower())
                                {
                                    moduleDiagnosticInfo.PresentdModule = BitConverter.ToInt16(presentBytes, 0).ToString();
                                }
                                else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.DWORD.ToString().ToLower())
                                {
                                    moduleDiagnosticInfo.PresentdModule = BitConverter.ToInt32(presentBytes, 0).ToString();
                                }
                                else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.INT.ToString().ToLower())
                                {
                                    moduleDiagnosticInfo.PresentdModule = BitConverter.ToUInt16(presentBytes, 0).ToString();
                                }
                                else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.DINT.ToString().ToLower())
                                {
                                    moduleDiagnosticInfo.PresentdModule = BitConverter.ToUInt32(presentBytes, 0).ToString();
                                }
                                else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.STRING.ToString().ToLower())
                                {
                                    var value = Encoding.UTF8.GetString(presentBytes);
                                    moduleDiagnosticInfo.PresentdModule = value.Replace("\0", string.Empty);
                                }
                                else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.BYTE.ToString().ToLower())
                                {
                                    moduleDiagnosticInfo.PresentdModule = Convert.ToInt32(presentBytes[0]).ToString();
                                }
                            }
                            else if (parameter.Name.ToString() == "Ver. Configured Module")
                            {
                                byte[] versionBytes = slotDiagnosticBytes.Skip(slotDiagnosticMaxSize + (slotDiagnosticMaxSize * MethodOffset) + parameter.DiagOffset).Take(parameter.Size).ToArray();
                                var majorVersion = ByteArrayToInt(versionBytes.Skip(0).Take(1).ToArray());
                                var minorVersion = ByteArrayToInt(versionBytes.Skip(1).Take(1).ToArray());
                                var buildVersion = ByteArrayToInt(versionBytes.Skip(2).Take(1).ToArray());
                                var revision = ByteArrayToInt(versionBytes.Skip(3).Take(1).ToArray());
                                moduleDiagnosticInfo.ConfiguredModuleVersion = VersionJoiner(majorVersion, minorVersion, buildVersion, revision);
                            }
                            else if (parameter.Name.ToString() == "Ver. Present Module")
                            {
                                byte[] versionBytes = slotDiagnosticBytes.Skip(slotDiagnosticMaxSize + (slotDiagnosticMaxSize * MethodOffset) + parameter.DiagOffset).Take(parameter.Size).ToArray();
                                var majorVersion = ByteArrayToInt(versionBytes.Skip(0).Take(1).ToArray());
                                var minorVersion = ByteArrayToInt(versionBytes.Skip(1).Take(1).ToArray());
                                var buildVersion = ByteArrayToInt(versionBytes.Skip(2).Take(1).ToArray());
                                var revision = ByteArrayToInt(versionBytes.Skip(3).Take(1).ToArray());
                                moduleDiagnosticInfo.PresentModuleVersion = VersionJoiner(majorVersion, minorVersion, buildVersion, revision);
                            }
                            else if (parameter.Name.ToString() == "HW Ver.")
                            {
                                byte[] versionBytes = slotDiagnosticBytes.Skip(slotDiagnosticMaxSize + (slotDiagnosticMaxSize * MethodOffset) + parameter.DiagOffset).Take(parameter.Size).ToArray();
                                var majorVersion = ByteArrayToInt(versionBytes.Skip(0).Take(1).ToArray());
                                var minorVersion = ByteArrayToInt(versionBytes.Skip(1).Take(1).ToArray());
                                var buildVersion = ByteArrayToInt(versionBytes.Skip(2).Take(1).ToArray());
                                var revision = ByteArrayToInt(versionBytes.Skip(3).Take(1).ToArray());
                                moduleDiagnosticInfo.HardwareVersion = VersionJoiner(majorVersion, minorVersion, buildVersion, revision);
                            }
                            else if (parameter.Name.ToString() == "FW Ver.")
                            {
                                byte[] versionBytes = slotDiagnosticBytes.Skip(slotDiagnosticMaxSize + (slotDiagnosticMaxSize * MethodOffset) + parameter.DiagOffset).Take(parameter.Size).ToArray();
                                var majorVersion = ByteArrayToInt(versionBytes.Skip(0).Take(1).ToArray());
                                var minorVersion = ByteArrayToInt(versionBytes.Skip(1).Take(1).ToArray());
                                var buildVersion = ByteArrayToInt(versionBytes.Skip(2).Take(1).ToArray());
                                var revision = ByteArrayToInt(versionBytes.Skip(3).Take(1).ToArray());
                                moduleDiagnosticInfo.FirmwareVersion = VersionJoiner(majorVersion, minorVersion, buildVersion, revision);
                            }
                            else if (parameter.Name.ToString() == "Backplane Ver.")
                            {
                                byte[] versionBytes = slotDiagnosticBytes.Skip(slotDiagnosticMaxSize + (slotDiagnosticMaxSize * MethodOffset) + parameter.DiagOffset).Take(parameter.Size).ToArray();
                                var majorVersion = ByteArrayToInt(versionBytes.Skip(0).Take(1).ToArray());
                                var minorVersion = ByteArrayToInt(versionBytes.Skip(1).Take(1).ToArray());
                                var buildVersion = ByteArrayToInt(versionBytes.Skip(2).Take(1).ToArray());
                                var revision = ByteArrayToInt(versionBytes.Skip(3).Take(1).ToArray());
                                moduleDiagnosticInfo.BackplaneBusVersion = VersionJoiner(majorVersion, minorVersion, buildVersion, revision);
                            }
                            else if (parameter.Name.ToString() == "Error")
                            {
                                byte[] errorBytes = slotDiagnosticBytes.Skip(slotDiagnosticMaxSize + (slotDiagnosticMaxSize * MethodOffset) + parameter.DiagOffset).Take(parameter.Size).ToArray();

                                if (parameter.DataType.ToLower() == ChannelAndParameterDataType.WORD.ToString().ToLower())
                                {
                                    moduleDiagnosticInfo.SlotErrorCode = BitConverter.ToInt16(errorBytes, 0).ToString();
                                }
                                else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.DWORD.ToString().ToLower())
                                {
                                    moduleDiagnosticInfo.SlotErrorCode = BitConverter.ToInt32(errorBytes, 0).ToString();
                                }
                                else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.INT.ToString().ToLower())
                                {
                                    moduleDiagnosticInfo.SlotErrorCode = BitConverter.ToUInt16(errorBytes, 0).ToString();
                                }
                                else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.DINT.ToString().ToLower())
                                {
                                    moduleDiagnosticInfo.SlotErrorCode = BitConverter.ToUInt32(errorBytes, 0).ToString();
                                }
                                else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.STRING.ToString().ToLower())
                                {
                                    var value = Encoding.UTF8.GetString(errorBytes);
                                    moduleDiagnosticInfo.SlotErrorCode = value.Replace("\0", string.Empty);
                                }
                                else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.BYTE.ToString().ToLower())
                                {
                                    moduleDiagnosticInfo.SlotErrorCode = Convert.ToInt32(errorBytes[0]).ToString();
                                }

                                int hexErrorInt;
                                if (!int.TryParse(moduleDiagnosticInfo.SlotErrorCode, out hexErrorInt))
                                {
                                    hexErrorInt = 0;
                                }
                                moduleDiagnosticInfo.SlotErrorCode = (!string.IsNullOrEmpty(moduleDiagnosticInfo.SlotErrorCode) ? hexErrorInt.ToString("X4") : string.Empty);
                            }
                            moduleDiagnosticInfo.Description = header.IOModuleCollection[i].Description;
                        }
                        // Advanced only for modules with an ID, which matches the block layout
                        // used above.
                        MethodOffset++;
                    }
                    else
                    {
                        // A module without an ID gets placeholder "x" values, and its configured
                        // module is taken from the project's ordering code rather than from the
                        // diagnostic bytes.
                        moduleDiagnosticInfo.Vendor = "x";
                        moduleDiagnosticInfo.ConfiguredModule = header.IOModuleCollection[i].OrderingCode;
                        moduleDiagnosticInfo.PresentdModule = "x";
                        moduleDiagnosticInfo.ConfiguredModuleVersion = "x";
                        moduleDiagnosticInfo.PresentModuleVersion = "x";
                        moduleDiagnosticInfo.HardwareVersion = "x";
                        moduleDiagnosticInfo.FirmwareVersion = "x";
                        moduleDiagnosticInfo.BackplaneBusVersion = "x";
                        moduleDiagnosticInfo.SlotErrorCode = "x";
                        moduleDiagnosticInfo.Description = header.IOModuleCollection[i].Description;
                    }
                    diagnosticInfoList.Add(moduleDiagnosticInfo);
                }

                return diagnosticInfoList;
            }
            catch (Exception)
            {

                throw;
            }
        }
        public static string VendorIDJoiner(int low, int high)
        {

            // The high part comes first: low 2 and high 1 give "1.2".
            return high.ToString() + "." + (low).ToString();
        }

        /// <summary>
        /// Gets the error codes of the header and of its modules.
        /// </summary>
        /// <param name="errorCodeBytes"></param>
        /// <param name="error_Codes"></param>
        /// <param name="header"></param>
        /// <param name="slotDiagnosticMaxSize"></param>
        /// <returns></returns>
        public static List<Tuple<string, string, string>> ProcessErrorCode(byte[] errorCodeBytes,
            MemoryType error_Codes, HeaderModel header, int slotDiagnosticMaxSize)
        {
            string errorcode = string.Empty;
            int MethodOffset = 0;
            // Each error code takes two bytes: the header's at 0..1, then one pair for each module
            // with an ID.
            int ErrorLength = 2;
            string hexValue = string.Empty;
            int err = 0;

            List<Tuple<string, string, string>> codes = new List<Tuple<string, string, string>>();

            // Null or empty input gives an empty list.
            if (errorCodeBytes == null || errorCodeBytes.Length == 0)
            {
                return codes;
            }
            HeaderModel p_header;
            // The same exact-type rule as in ProcessSlotDiagnotics picks whose diagnostic list
            // supplies the Error data type.
            if (header.GetType().Equals(typeof(BaseRackModel)))
            {
                p_header = ((BaseRackModel)header).PrimaryHeader;
            }
            else
            {
                p_header = header;
            }
            try
            {
                // Only the parameter named Error matters; its data type chooses the conversion,
                // using the same mapping as the slot diagnostics.
                foreach (DiagnosticParameter parameter in p_header.SlotDiagnosticList)
                {
                    if (parameter.Name.ToString() == "Error")
                    {
                        byte[] errorBytes = errorCodeBytes.Skip(0).Take(ErrorLength).ToArray();

                        if (parameter.DataType.ToLower() == ChannelAndParameterDataType.WORD.ToString().ToLower())
                        {
                            errorcode = BitConverter.ToInt16(errorBytes, 0).ToString();
                        }
                        else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.DWORD.ToString().ToLower())
                        {
                            errorcode = BitConverter.ToInt32(errorBytes, 0).ToString();
                        }
                        else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.INT.ToString().ToLower())
                        {
                            errorcode = BitConverter.ToUInt16(errorBytes, 0).ToString();
                        }
                        else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.DINT.ToString().ToLower())
                        {
                            errorcode = BitConverter.ToUInt32(errorBytes, 0).ToString();
                        }
                        else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.STRING.ToString().ToLower())
                        {
                            var value = Encoding.UTF8.GetString(errorBytes);
                            errorcode = value.Replace("\0", string.Empty);
                        }
                        else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.BYTE.ToString().ToLower())
                        {
                            errorcode = Convert.ToInt32(errorBytes[0]).ToString();
                        }
                    }
                }

                if (!int.TryParse(errorcode, out err))
                {
                    err = 0;
                }
                // The header entry gets slot label "0", the decimal text and its four-digit hex
                // form; the hex stays empty when no code was decoded.
                hexValue = (!string.IsNullOrEmpty(errorcode) ? err.ToString("X4") : string.Empty);

                Tuple<string, string, string> tuple = new Tuple<string, string, string>("0", errorcode, hexValue);
                codes.Add(tuple);

                // Modules without an ID add no entry and use no bytes, so there can be fewer
                // entries than modules.
                for (int i = 0; i < header.IOModuleCollection.Count; i++)
                {
                    if (header.IOModuleCollection[i].HasID)
                    {
                        foreach (DiagnosticParameter parameter in p_header.SlotDiagnosticList)
                        {
                            if (parameter.Name.ToString() == "Error")
                            {
                                // A module's pair starts at 2 * (1 + MethodOffset): with modules
                                // [with ID, without ID, with ID] the pairs read are at 2..3 and
                                // 4..5.
                                byte[] errorBytes = errorCodeBytes.Skip(ErrorLength + (ErrorLength * MethodOffset)).Take(ErrorLength).ToArray();

                                if (parameter.DataType.ToLower() == ChannelAndParameterDataType.WORD.ToString().ToLower())
                                {
                                    errorcode = BitConverter.ToInt16(errorBytes, 0).ToString();
                                }
                                else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.DWORD.ToString().ToLower())
                                {
                                    errorcode = BitConverter.ToInt32(errorBytes, 0).ToString();
                                }
                                else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.INT.ToString().ToLower())
                                {
                                    errorcode = BitConverter.ToUInt16(errorBytes, 0).ToString();
                                }
                                else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.DINT.ToString().ToLower())
                                {
                                    errorcode = BitConverter.ToUInt32(errorBytes, 0).ToString();
                                }
                                else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.STRING.ToString().ToLower())
                                {
                                    var value = Encoding.UTF8.GetString(errorBytes);
                                    errorcode = value.Replace("\0", string.Empty);
                                }
                                else if (parameter.DataType.ToLower() == ChannelAndParameterDataType.BYTE.ToString().ToLower())
                                {
                                    errorcode = Convert.ToInt32(errorBytes[0]).ToString();
                                }

                                if (!int.TryParse(errorcode, out err))
                                {
                                    err = 0;
                                }
                                hexValue = err.ToString("X4");
                            }
                        }
                        MethodOffset++;

                        // The label is the module's 1-based position in the collection, not its
                        // SlotNo value, or "x" when no slot number is set; the third module with a
                        // slot number gets "3".
                        if (header.IOModuleCollection[i].SlotNo.HasValue)
                        {
                            Tuple<string, string, string> moduleErrorCode = new Tuple<string, string, string>(Convert.ToString(i + 1), errorcode, hexValue);
                            codes.Add(moduleErrorCode);
                        }
                        else
                        {
                            Tuple<string, string, string> moduleErrorCode = new Tuple<string, string, string>("x", errorcode, hexValue);
                            codes.Add(moduleErrorCode);
                        }
                    }
                }

                return codes;
            }
            catch (Exception)
            {

                throw;
            }
        }

        #endregion Helper methods - Data conversion
    }
}
