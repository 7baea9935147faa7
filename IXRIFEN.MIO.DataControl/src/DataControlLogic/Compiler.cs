/*
 * Serialises header, IO-module, parameter, force and SDO models into flat byte sequences by
 * appending fixed-width fields to List<byte> buffers. Every numeric or text field goes through a
 * BuildByteArray overload, which zero-pads or cuts the value to the requested width, so the order
 * and width of the calls are the record layouts. BuildConfigFile builds the full configuration
 * image: it writes the header module's own fields, calls BuildModuleConfiguration once per IO
 * module, then puts a file header with total size and checksum in front and a two-byte trailer at
 * the end. The other builders produce separate request payloads for online parameter edits, force
 * and clear-force requests, and SDO transfers. Several builders also change the models they read,
 * re-sorting parameter lists and resetting pending masks, and module building reads static
 * Constants flags.
 */
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.Infrastructure;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace IXRIFEN.MIO.DataControlLogic
{
    /// <summary>
    /// Apart from an empty constructor every member is static, so nothing is kept between calls;
    /// each result depends only on the arguments, on what the builders write back into those
    /// models, and on the static Constants values.
    /// </summary>
    public class Compiler
    {
        #region Constructor
        public Compiler()
        {
        }
        #endregion

        #region Private member Functions
        /// <summary>
        /// This method splits a string with the second value as delimiter 
        /// and returns references to the 4 individual values.
        /// </summary>
        /// <param name="versionInfo">string containing version details in xx.xx.xx.xx format. </param>
        /// <param name="a">first value.</param>
        /// <param name="b">second value.</param>
        /// <param name="c">third value.</param>
        /// <param name="d">fourth value.</param>
        private static void VersionSplitter(string versionInfo, ref int a, ref int b, ref int c, ref int d)
        {
            string[] comp = versionInfo.Split('.');
            a = Convert.ToInt32(comp[0]);
            b = Convert.ToInt32(comp[1]);
            c = Convert.ToInt32(comp[2]);
            d = Convert.ToInt32(comp[3]);
        }

        /// <summary>
        /// This method splits a string with the second value as delimiter 
        /// and returns references to the 4 individual values.
        /// </summary>
        /// <param name="ipAddress">string containing an IP address in x.x.x.x format. </param>
        /// <param name="a">first value.</param>
        /// <param name="b">second value.</param>
        /// <param name="c">third value.</param>
        /// <param name="d">fourth value.</param>
        private static void IPAddressSplitter(string ipAddress, ref int a, ref int b, ref int c, ref int d)
        {

            // The outputs are reset first so that an empty segment leaves its octet at zero
            // instead of the caller's earlier value; "192.168..1" gives 192, 168, 0, 1.
            a = b = c = d = 0;

            // There must be at least four segments or reading comp[3] throws, and extra segments
            // are ignored. Non-numeric text throws FormatException, and values above 255 pass
            // through here and are cut to their low byte later by the one-byte BuildByteArray
            // calls.
            string[] comp = ipAddress.Split('.');

            if (comp[0] != string.Empty)
            {

                a = Convert.ToInt32(comp[0]);
            }
            if (comp[1] != string.Empty)
            {

                b = Convert.ToInt32(comp[1]);
            }
            if (comp[2] != string.Empty)
            {

                c = Convert.ToInt32(comp[2]);
            }
            if (comp[3] != string.Empty)
            {
                d = Convert.ToInt32(comp[3]);
            }
        }

        /// <summary>
        /// Method to prepare parameters byte list.
        /// <para>Format is as follows</para>
        /// <para>ModuleIndex : Byte     - 1 byte</para>
        /// <para>Per parameter:</para>
        /// <para>ParameterIndex : Ushort  - 2 bytes</para>
        /// <para>ParameterSubIndex : Byte - 1 byte</para>
        /// <para>ModuleIndex : Byte     - 1 byte</para>
        /// <para>ParameterSize : Byte     - 1 byte</para>
        /// <para>ParameterValue : 4 bytes</para>
        /// </summary>
        /// <param name="parametersData">List format with module index and List of selected parameters</param>
        /// <returns>Bytes array of all parameters</returns>
        internal static byte[] PrepareOnlineEditedParametersList(List<KeyValuePair<int, List<IXRIFEN.MIO.DataControlLogic.Models.ParameterModel>>> parametersData)
        {
            // Null and empty input both return null instead of an empty array, unlike
            // PrepareClearParameterList, which returns an empty array.
            if (parametersData == null || parametersData.Count <= 0)
            {
                return null;
            }
            List<byte> parameterCollection = new List<byte>();
            try
            {
                // Each pair is one module. Its key is written once as a block prefix, followed by
                // a nine-byte record per parameter: index 2, subindex 1, module 1, size 1, value
                // 4. A module with two parameters therefore adds 1 + 2 × 9 = 19 bytes, and a
                // module with an empty list adds only its key byte.
                foreach (KeyValuePair<int, List<IXRIFEN.MIO.DataControlLogic.Models.ParameterModel>> item in parametersData)
                {
                    var parameters = item.Value;
                    // The key keeps only its low byte, so module number 257 is written as 1. The
                    // same byte is reused as the fourth byte of every record in this block.
                    var moduleNo = BuildByteArray(item.Key, (int)BufferSize.OneByte);
                    parameterCollection.AddRange(moduleNo);//build modulenumber 1 byte
                    foreach (IXRIFEN.MIO.DataControlLogic.Models.ParameterModel parameter in parameters)
                    {
                        var parameterIndex = BuildByteArray(parameter.Index, (int)BufferSize.TwoBytes);
                        var parameterSubIndex = BuildByteArray(parameter.SubIndex, (int)BufferSize.OneByte);
                        //Index-1 :
                        //first 2 bytes: index
                        //byte 3: subindex
                        //byte 4: modulenumber.
                        List<byte> parameterIndex1 = new List<byte>(4);
                        parameterIndex1.AddRange(parameterIndex);
                        parameterIndex1.AddRange(parameterSubIndex);
                        parameterIndex1.AddRange(moduleNo);
                        parameterCollection.AddRange(parameterIndex1);
                        //Index-2 :
                        //Size - 1 byte
                        //Value
                        byte[] sampleSize = BuildByteArray(parameter.Size, (int)BufferSize.OneByte);
                        parameterCollection.AddRange(sampleSize);
                        // The value is written as a number in four bytes; text that is not a number is sent as 0.
                        long.TryParse(parameter.OnlineValue, out long onlineValue);
                        // A negative value keeps its two's-complement low four bytes, so -1 is
                        // sent as 255, 255, 255, 255. A value beyond the Int32 range loses its
                        // upper four bytes.
                        byte[] sampleValue = BuildByteArray(onlineValue, (int)BufferSize.FourBytes);
                        parameterCollection.AddRange(sampleValue);
                    }
                }
                return parameterCollection.ToArray();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Method to build the configuration data for export and
        /// save project.
        /// </summary>
        /// <param name="selectedHeader">Selected header model</param>
        /// <returns>Configuration byte array</returns>
        public static byte[] BuildConfigFile(HeaderModel selectedHeader)
        {
            // allBytes collects the header module's own record in this order: 'M' 1, ordering code
            // 17, name 33, position 2, module type 2, version 4, driver 1, slot 4, structure flag
            // 1, eight memory fields 32, a fixed word 2, status bytes 6 when written, parameter
            // count and records, specific data size 4, channel and module counts 2 each, then
            // channel records. The field order is the file format, so adding or moving any write
            // shifts every later field.
            List<byte> allBytes = new List<byte>();
            int majorVal = 0;
            int minorVal = 0;
            int versionVal = 0;
            int svnVal = 0;
            byte[] moduleType;
            byte[] ModuleOffsetIX, ModuleOffsetSizeIX, ModuleOffsetIW, ModuleOffsetSizeIW, ModuleOffsetQX, ModuleOffsetSizeQX,
                ModuleOffsetQW, ModuleOffsetSizeQW, reserved7;
            byte[] reserved5;
            byte[] statusBytesOffset, statusBytesSize, reserved8, parameterCountBytes;

            //Write M
            byte[] moduleNodeSpecificCharacter = BuildByteArray("M", (int)BufferSize.OneByte);
            allBytes.AddRange(moduleNodeSpecificCharacter);

            //Write Ordering Code
            byte[] orderingCodeBytes = BuildByteArray(selectedHeader.OrderingCode, (int)BufferSize.SixteenBytes);
            // The sixteen-byte field gets a seventeenth zero byte, so even a code that fills all
            // sixteen bytes is followed by a terminator. Longer codes are cut to sixteen bytes
            // first.
            var orderingCode = new byte[orderingCodeBytes.Length + 1];
            orderingCodeBytes.CopyTo(orderingCode, 0);
            allBytes.AddRange(orderingCode);

            //Write Module Name
            byte[] userNameBytes = BuildByteArray(selectedHeader.UserName, (int)BufferSize.ThirtyTwoBytes);
            // Same pattern as the ordering code: 32 bytes of UTF-8 plus a zero byte, 33 in all. A
            // null UserName makes Encoding.UTF8.GetBytes throw ArgumentNullException.
            var userName = new byte[userNameBytes.Length + 1];
            userNameBytes.CopyTo(userName, 0);
            allBytes.AddRange(userName);

            //Position
            byte[] position = BuildByteArray(Constants.ZERO, (int)BufferSize.TwoBytes);
            // The header module's position is always written as zero. BuildModuleConfiguration
            // writes each IO module's own Position into this slot.
            allBytes.AddRange(position);

            //Write Module Type
            moduleType = BuildByteArray(selectedHeader.ModuleType, (int)BufferSize.TwoBytes);
            allBytes.AddRange(moduleType);

            //Write Version Details
            VersionSplitter(selectedHeader.VersionInfo, ref majorVal, ref minorVal, ref versionVal, ref svnVal);
            byte[] majorVer = BuildByteArray(majorVal, (int)BufferSize.OneByte);
            byte[] minorVer = BuildByteArray(minorVal, (int)BufferSize.OneByte);
            byte[] versVer = BuildByteArray(versionVal, (int)BufferSize.OneByte);
            byte[] svnVer = BuildByteArray(svnVal, (int)BufferSize.OneByte);
            allBytes.AddRange(svnVer);
            allBytes.AddRange(versVer);
            allBytes.AddRange(minorVer);
            allBytes.AddRange(majorVer);


            //Write DeviceDriverUsed of UInt8 type
            byte[] devDriverUsed = BuildByteArray(selectedHeader.DeviceDriverUsed, (int)BufferSize.OneByte);
            allBytes.AddRange(devDriverUsed);

            //Write CPROGINI_slotNO  of UInt32 type
            byte[] slotNo = BuildByteArray(Convert.ToInt32(selectedHeader.SlotNo), (int)BufferSize.FourBytes);
            // The slot number takes four bytes here but one byte in each parameter record below,
            // where a slot above 255 keeps only its low byte.
            allBytes.AddRange(slotNo);


            //Write CPROGINI_ModuleDefinedWithStructure of UInt8 type
            byte[] moduleDefinedWithStructure = BuildByteArray(selectedHeader.ModuleDefinedWithStructure, (int)BufferSize.OneByte);
            allBytes.AddRange(moduleDefinedWithStructure);

            //Write CPROGINI_MODULE_STRUCTURE_REG_IX_OFFSET of uin32_t type
            //Write CPROGINI_MODULE_STRUCTURE_REG_IX_SIZE of uin32_t type
            //Write CPROGINI_MODULE_STRUCTURE_REG_IW_OFFSET of uin32_t type
            //Write CPROGINI_MODULE_STRUCTURE_REG_IW_SIZE of uin32_t type
            //Write CPROGINI_MODULE_STRUCTURE_REG_QX_OFFSET of uin32_t type
            //Write CPROGINI_MODULE_STRUCTURE_REG_QX_SIZE of uin32_t type
            //Write CPROGINI_MODULE_STRUCTURE_REG_QW_OFFSET of uin32_t type
            //Write CPROGINI_MODULE_STRUCTURE_REG_QW_SIZE of uin32_t type
            if (selectedHeader.DeviceMemoryInfo == null)
            {
                // A null list writes eight zeroed four-byte fields. The same zeros are written
                // below when the list has fewer than six entries, so these 32 bytes are present
                // whatever DeviceMemoryInfo holds.
                ModuleOffsetIX = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                allBytes.AddRange(ModuleOffsetIX);
                ModuleOffsetSizeIX = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                allBytes.AddRange(ModuleOffsetSizeIX);
                ModuleOffsetIW = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                allBytes.AddRange(ModuleOffsetIW);
                ModuleOffsetSizeIW = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                allBytes.AddRange(ModuleOffsetSizeIW);
                ModuleOffsetQX = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                allBytes.AddRange(ModuleOffsetQX);
                ModuleOffsetSizeQX = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                allBytes.AddRange(ModuleOffsetSizeQX);
                ModuleOffsetQW = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                allBytes.AddRange(ModuleOffsetQW);
                ModuleOffsetSizeQW = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                allBytes.AddRange(ModuleOffsetSizeQW);
            }
            else if (selectedHeader.DeviceMemoryInfo.Count >= 6)
            {
                // With six or more entries, entries 2 to 5 supply offset and size in that fixed
                // order. Entries 0, 1 and any after 5 are not used here. The mapping is by
                // position, so the list order decides which area goes into which field.
                ModuleOffsetIX = BuildByteArray(selectedHeader.DeviceMemoryInfo[2].Offset, (int)BufferSize.FourBytes);
                allBytes.AddRange(ModuleOffsetIX);
                ModuleOffsetSizeIX = BuildByteArray(selectedHeader.DeviceMemoryInfo[2].Size, (int)BufferSize.FourBytes);
                allBytes.AddRange(ModuleOffsetSizeIX);

                ModuleOffsetIW = BuildByteArray(selectedHeader.DeviceMemoryInfo[3].Offset, (int)BufferSize.FourBytes);
                allBytes.AddRange(ModuleOffsetIW);

                ModuleOffsetSizeIW = BuildByteArray(selectedHeader.DeviceMemoryInfo[3].Size, (int)BufferSize.FourBytes);
                allBytes.AddRange(ModuleOffsetSizeIW);

                ModuleOffsetQX = BuildByteArray(selectedHeader.DeviceMemoryInfo[4].Offset, (int)BufferSize.FourBytes);
                allBytes.AddRange(ModuleOffsetQX);

                ModuleOffsetSizeQX = BuildByteArray(selectedHeader.DeviceMemoryInfo[4].Size, (int)BufferSize.FourBytes);
                allBytes.AddRange(ModuleOffsetSizeQX);

                ModuleOffsetQW = BuildByteArray(selectedHeader.DeviceMemoryInfo[5].Offset, (int)BufferSize.FourBytes);
                allBytes.AddRange(ModuleOffsetQW);

                ModuleOffsetSizeQW = BuildByteArray(selectedHeader.DeviceMemoryInfo[5].Size, (int)BufferSize.FourBytes);
                allBytes.AddRange(ModuleOffsetSizeQW);
            }
            else
            {
                // Lists with one to five entries also end up here, so a partly filled list is
                // written the same way as a missing one.
                ModuleOffsetIX = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                allBytes.AddRange(ModuleOffsetIX);
                ModuleOffsetSizeIX = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                allBytes.AddRange(ModuleOffsetSizeIX);
                ModuleOffsetIW = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                allBytes.AddRange(ModuleOffsetIW);
                ModuleOffsetSizeIW = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                allBytes.AddRange(ModuleOffsetSizeIW);
                ModuleOffsetQX = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                allBytes.AddRange(ModuleOffsetQX);
                ModuleOffsetSizeQX = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                allBytes.AddRange(ModuleOffsetSizeQX);
                ModuleOffsetQW = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                allBytes.AddRange(ModuleOffsetQW);
                ModuleOffsetSizeQW = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                allBytes.AddRange(ModuleOffsetSizeQW);
            }
            // A fixed two-byte constant follows the memory fields. BuildModuleConfiguration writes
            // the same constant at the same point of each module record.
            reserved5 = BuildByteArray(43690, (int)BufferSize.TwoBytes);
            allBytes.AddRange(reserved5);


            // This block writes either a four-byte offset and a two-byte size (six bytes) or six
            // zero bytes. If the list is non-empty but has no entry named exactly "Status Bytes
            // (SB)", nothing is written, and every later field moves six bytes earlier.
            if (selectedHeader.DeviceMemoryInfo != null)
            {
                //Write CPROGINI_MODULE_STRUCTURE_REG_SB_OFFSET of uin32_t type
                if (selectedHeader.DeviceMemoryInfo.Count != 0)
                {
                    foreach (var item in selectedHeader.DeviceMemoryInfo)
                    {
                        // The name match is exact and case-sensitive. The break stops a second
                        // entry with the same name from writing a second offset and size.
                        if (item.Name == "Status Bytes (SB)")
                        {
                            statusBytesOffset = BuildByteArray(item.Offset, (int)BufferSize.FourBytes);
                            allBytes.AddRange(statusBytesOffset);
                            if (selectedHeader.SBDisabled)
                            {
                                // Disabled status bytes keep their offset but report size zero,
                                // computed as Size minus itself.
                                statusBytesSize = BuildByteArray(item.Size - item.Size, (int)BufferSize.TwoBytes);
                                allBytes.AddRange(statusBytesSize);
                            }
                            else
                            {
                                statusBytesSize = BuildByteArray(item.Size, (int)BufferSize.TwoBytes);
                                allBytes.AddRange(statusBytesSize);
                            }
                            break;
                        }
                    }
                }
                else
                {
                    reserved7 = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                    allBytes.AddRange(reserved7);
                    reserved8 = BuildByteArray(Constants.ZERO, (int)BufferSize.TwoBytes);
                    allBytes.AddRange(reserved8);
                }
            }
            else
            {
                reserved7 = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                allBytes.AddRange(reserved7);

                reserved8 = BuildByteArray(Constants.ZERO, (int)BufferSize.TwoBytes);
                allBytes.AddRange(reserved8);
            }

            //Write CPROGINI_Parameters of uin16_t type
            if (selectedHeader.DownloadableParameters != null)
            {
                // The count is taken from the same list that is then sorted and written, so it
                // equals the number of records that follow. A count above 65535 keeps only its low
                // two bytes.
                parameterCountBytes = BuildByteArray(selectedHeader.DownloadableParameters.Count, (int)BufferSize.TwoBytes);
                allBytes.AddRange(parameterCountBytes);

                List<byte> Sample = new List<byte>();
                // The sorted list replaces the model's list, so the header passed in has its
                // parameters ordered by Number after this call. OrderBy is stable, so parameters
                // with equal numbers keep their earlier relative order.
                selectedHeader.DownloadableParameters = selectedHeader.DownloadableParameters.OrderBy(o => o.Number).ToList();
                foreach (var item in selectedHeader.DownloadableParameters)
                {
                    byte[] index = BuildByteArray(item.Index, (int)BufferSize.TwoBytes);
                    byte[] subIndex = BuildByteArray(Convert.ToInt32(item.SubIndex), (int)BufferSize.OneByte);
                    // Each record starts with slot, subindex and a two-byte index, in that order.
                    // The list overload of PrepareOnlineEditedParametersList puts the index first
                    // instead.
                    byte[] slotNumber = BuildByteArray(Convert.ToInt32(selectedHeader.SlotNo), (int)BufferSize.OneByte);
                    //offset-1
                    List<byte> offset1 = new List<byte>(4);
                    offset1.AddRange(slotNumber);
                    offset1.AddRange(subIndex);
                    offset1.AddRange(index);

                    //offset-2
                    byte[] paramNo = BuildByteArray(item.Number, (int)BufferSize.TwoBytes);
                    //offset-3
                    byte[] paramAccess = BuildByteArray(item.Access, (int)BufferSize.OneByte);
                    //offset-4             
                    byte[] data = new byte[10];
                    // The type name is upper-cased before parsing, so "bool" and "Bool" both match
                    // BOOL. A name that is not a member makes Enum.Parse throw ArgumentException,
                    // a null DataType throws NullReferenceException, and a member with no case
                    // below, such as BYTEARRAY, throws ArgumentNullException from the default
                    // branch.
                    ChannelAndParameterDataType dataType = (ChannelAndParameterDataType)Enum.Parse(typeof(ChannelAndParameterDataType), item.DataType.ToUpper());
                    switch ((dataType))
                    {
                        case ChannelAndParameterDataType.BOOL:
                            data = BuildByteArray((int)ChannelAndParameterDataType.BOOL, (int)BufferSize.TwoBytes);
                            break;
                        case ChannelAndParameterDataType.INT:
                            data = BuildByteArray((int)ChannelAndParameterDataType.INT, (int)BufferSize.TwoBytes);
                            break;
                        case ChannelAndParameterDataType.REAL:
                            data = BuildByteArray((int)ChannelAndParameterDataType.REAL, (int)BufferSize.TwoBytes);
                            break;
                        case ChannelAndParameterDataType.STRING:
                            data = BuildByteArray((int)ChannelAndParameterDataType.STRING, (int)BufferSize.TwoBytes);
                            break;
                        case ChannelAndParameterDataType.DINT:
                            data = BuildByteArray((int)ChannelAndParameterDataType.DINT, (int)BufferSize.TwoBytes);
                            break;
                        case ChannelAndParameterDataType.BYTE:
                            data = BuildByteArray((int)ChannelAndParameterDataType.BYTE, (int)BufferSize.TwoBytes);
                            break;
                        case ChannelAndParameterDataType.DWORD:
                            data = BuildByteArray((int)ChannelAndParameterDataType.DWORD, (int)BufferSize.TwoBytes);
                            break;
                        case ChannelAndParameterDataType.WORD:
                            data = BuildByteArray((int)ChannelAndParameterDataType.WORD, (int)BufferSize.TwoBytes);
                            break;
                        default:
                            throw new ArgumentNullException();
                    }

                    //offset-5
                    byte[] paramSize = BuildByteArray(item.Size, (int)BufferSize.FourBytes);
                    //offset-6
                    byte[] sampleValue = new byte[10];
                    // Address-type parameters are found by comparing enum names as text. For
                    // these, Value is read as a dotted IPv4 string instead of a number, and the
                    // data-type switch below is skipped.
                    if ((item.EditMethod.Type.ToString() == EditMethodType.IpAddress.ToString()) ||
                        item.EditMethod.Type.ToString() == EditMethodType.SubnetMask.ToString() ||
                        item.EditMethod.Type.ToString() == EditMethodType.GatewayAddress.ToString())
                    {
                        int ip4 = 0;
                        int ip3 = 0;
                        int ip2 = 0;
                        int ip1 = 0;
                        IPAddressSplitter(item.Value, ref ip4, ref ip3, ref ip2, ref ip1);
                        byte[] ipValue4 = BuildByteArray(ip4, (int)BufferSize.OneByte);
                        byte[] ipValue3 = BuildByteArray(ip3, (int)BufferSize.OneByte);
                        byte[] ipValue2 = BuildByteArray(ip2, (int)BufferSize.OneByte);
                        byte[] ipValue1 = BuildByteArray(ip1, (int)BufferSize.OneByte);
                        sampleValue = ipValue1.Concat(ipValue2).Concat(ipValue3).Concat(ipValue4).ToArray();
                    }
                    else
                    {
                        long value;
                        // A value that does not parse stays 0, so empty or non-numeric text is
                        // written as zeros instead of failing. The width of the value then comes
                        // from the data-type switch.
                        long.TryParse(item.Value, out value);
                        switch (item.DataType.ToUpper())
                        {
                            case EditMethodName.BOOL:
                                sampleValue = BuildByteArray(value, (int)BufferSize.OneByte);
                                break;
                            case EditMethodName.BYTE:
                                sampleValue = BuildByteArray(value, (int)BufferSize.OneByte);
                                break;
                            case EditMethodName.WORD:
                                sampleValue = BuildByteArray(value, (int)BufferSize.TwoBytes);
                                break;
                            case EditMethodName.DWORD:
                                sampleValue = BuildByteArray(value, (int)BufferSize.FourBytes);
                                break;
                            case EditMethodName.INT:
                                sampleValue = BuildByteArray(value, (int)BufferSize.TwoBytes);
                                break;
                            case EditMethodName.DINT:
                                sampleValue = BuildByteArray(value, (int)BufferSize.FourBytes);
                                break;
                            case EditMethodName.STRING:
                                // STRING writes the parsed number zero-padded or cut to item.Size
                                // bytes. With a Size of 10 that is the eight bytes of the long
                                // followed by two zeros.
                                sampleValue = BuildByteArray(value, item.Size);
                                break;
                            case EditMethodName.REAL:
                                // REAL uses float.Parse on the raw text, so here a non-numeric or
                                // empty value throws FormatException instead of becoming 0. The
                                // result is the four bytes of the single-precision value in host
                                // order, and the decimal separator follows the current culture.
                                sampleValue = System.BitConverter.GetBytes(float.Parse(item.Value));
                                break;
                            default:
                                throw new ArgumentNullException();
                        }
                    }


                    // Each record has 4 + 2 + 1 + 2 + 4 = 13 fixed bytes followed by a value whose
                    // length depends on the case taken: 1 for BOOL and BYTE, 2 for WORD and INT, 4
                    // for DWORD, DINT, REAL and addresses, and Size for STRING. A DWORD parameter
                    // therefore takes 17 bytes.
                    Sample.AddRange(offset1);
                    Sample.AddRange(paramNo);
                    Sample.AddRange(paramAccess);
                    Sample.AddRange(data);
                    Sample.AddRange(paramSize);
                    Sample.AddRange(sampleValue);
                }
                allBytes.AddRange(Sample);
            }
            else
            {
                // Without a parameter list only a zero count is written and no records follow.
                parameterCountBytes = BuildByteArray(Constants.ZERO, (int)BufferSize.TwoBytes);
                allBytes.AddRange(parameterCountBytes);
            }

            //Specific Data size
            byte[] specificDataSize = BuildByteArray(Constants.SpecificDataSize, (int)BufferSize.FourBytes);
            allBytes.AddRange(specificDataSize);

            //Number of channels assigned to backplane
            if (selectedHeader.ProcessDataChannels != null)
            {
                // This count covers every process data channel. BuildModuleConfiguration counts
                // only visible ones and writes none when Constants.IsGxWorksProjectUploaded is
                // set.
                byte[] noOfPDCH = BuildByteArray(selectedHeader.ProcessDataChannels.Count, (int)BufferSize.TwoBytes);
                allBytes.AddRange(noOfPDCH);
            }
            else
            {
                byte[] noOfPDCH = BuildByteArray(Constants.ZERO, (int)BufferSize.TwoBytes);
                allBytes.AddRange(noOfPDCH);
            }
            //Number of IO modules
            byte[] noOfSubModules = BuildByteArray(selectedHeader.IOModuleCollection.Count, (int)BufferSize.TwoBytes);
            // IOModuleCollection is read for this count and enumerated below with no null check,
            // so a null collection throws NullReferenceException. An empty collection writes a
            // count of 0 and no module data.
            allBytes.AddRange(noOfSubModules);

            //Send process data channel details
            if (selectedHeader.ProcessDataChannels != null)
            {
                List<byte> formattingList = new List<byte>();
                // Channel numbers are given by position starting at 1, so the first channel in the
                // list is number 1 whatever its Id.
                int ind = 0;
                foreach (var item in selectedHeader.ProcessDataChannels)
                {
                    ind++;
                    // Each channel record is 23 bytes: 'C' 1, Id 4, number 2, direction 4, data
                    // type 2, bit offset 4, word offset 4, reserved 2. Three channels therefore
                    // add 69 bytes.
                    byte[] requiredBit = BuildByteArray("C", (int)BufferSize.OneByte);
                    byte[] requiredChannelId = BuildByteArray(item.Id, (int)BufferSize.FourBytes);
                    byte[] requiredChannelNumber = BuildByteArray(ind, (int)BufferSize.TwoBytes);
                    byte[] requiredDirection = BuildByteArray(item.Direction, (int)BufferSize.FourBytes);
                    byte[] requireDataType = new byte[10];
                    // This switch has no case for BYTEARRAY or BITARRAY, so channels of those
                    // types throw ArgumentNullException from its default branch.
                    // BuildModuleConfiguration's channel switch accepts both.
                    ChannelAndParameterDataType dataType = (ChannelAndParameterDataType)Enum.Parse(typeof(ChannelAndParameterDataType), item.DataType.ToUpper());
                    switch ((dataType))
                    {
                        case ChannelAndParameterDataType.BOOL:
                            requireDataType = BuildByteArray((int)ChannelAndParameterDataType.BOOL, (int)BufferSize.TwoBytes);
                            break;
                        case ChannelAndParameterDataType.INT:
                            requireDataType = BuildByteArray((int)ChannelAndParameterDataType.INT, (int)BufferSize.TwoBytes);
                            break;
                        case ChannelAndParameterDataType.REAL:
                            requireDataType = BuildByteArray((int)ChannelAndParameterDataType.REAL, (int)BufferSize.TwoBytes);
                            break;
                        case ChannelAndParameterDataType.STRING:
                            requireDataType = BuildByteArray((int)ChannelAndParameterDataType.STRING, (int)BufferSize.TwoBytes);
                            break;
                        case ChannelAndParameterDataType.DINT:
                            requireDataType = BuildByteArray((int)ChannelAndParameterDataType.DINT, (int)BufferSize.TwoBytes);
                            break;
                        case ChannelAndParameterDataType.BYTE:
                            requireDataType = BuildByteArray((int)ChannelAndParameterDataType.BYTE, (int)BufferSize.TwoBytes);
                            break;
                        case ChannelAndParameterDataType.DWORD:
                            requireDataType = BuildByteArray((int)ChannelAndParameterDataType.DWORD, (int)BufferSize.TwoBytes);
                            break;
                        case ChannelAndParameterDataType.WORD:
                            requireDataType = BuildByteArray((int)ChannelAndParameterDataType.WORD, (int)BufferSize.TwoBytes);
                            break;
                        default:
                            throw new ArgumentNullException();
                    }

                    byte[] requiredCyclicBitOffset = BuildByteArray(item.ChannelBitOffset, (int)BufferSize.FourBytes);
                    byte[] requiredCyclicByteOffset = BuildByteArray(item.ChannelWordOffset, (int)BufferSize.FourBytes);
                    byte[] reserved = BuildByteArray(Constants.ZERO, (int)BufferSize.TwoBytes);
                    formattingList.AddRange(requiredBit);
                    formattingList.AddRange(requiredChannelId);
                    formattingList.AddRange(requiredChannelNumber);
                    formattingList.AddRange(requiredDirection);
                    formattingList.AddRange(requireDataType);
                    formattingList.AddRange(requiredCyclicBitOffset);
                    formattingList.AddRange(requiredCyclicByteOffset);
                    formattingList.AddRange(reserved);
                }
                allBytes.AddRange(formattingList);
            }

            //Send module configuration for each IO module
            List<byte> moduleConfig = new List<byte>();
            // Each IO module is serialised by BuildModuleConfiguration with the default node id
            // and added in collection order. These bytes come after the header module's record in
            // the final file.
            foreach (var item in selectedHeader.IOModuleCollection)
            {
                moduleConfig.AddRange(BuildModuleConfiguration(item));
            }

            //File header
            List<byte> fileHeader = new List<byte>();
            // Only the first nine UTF-8 bytes of the twelve-character text are kept, because
            // BuildByteArray cuts the text to the requested width.
            byte[] signature = BuildByteArray("IXRIFENConfg", 9);
            fileHeader.AddRange(signature);
            byte[] byteOrder = BuildByteArray(selectedHeader.ByteOrder, (int)BufferSize.OneByte);
            fileHeader.AddRange(byteOrder);
            byte[] headerReserved = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
            fileHeader.AddRange(headerReserved);
            //Total size of header and configuration data
            byte[] totalSize = BuildByteArray(allBytes.Count + moduleConfig.Count + 26, (int)BufferSize.FourBytes);
            // The constant 26 is the full file header length including the checksum, so the size
            // covers the header, the header record and the module data but not the two-byte
            // trailer. With a 500-byte header record and 300 bytes of module data the field holds
            // 826.
            fileHeader.AddRange(totalSize);
            byte[] fileVersion = BuildByteArray(1, (int)BufferSize.FourBytes);
            fileHeader.AddRange(fileVersion);

            //Checksum
            int byteSum = 0;
            // The sum covers the header record, the module data and the file header written so
            // far. It leaves out the checksum field itself and the trailer.
            foreach (byte checkByte in allBytes.Concat(moduleConfig).Concat(fileHeader))
            {
                byteSum += checkByte;
            }
            // The checksum byte makes the covered bytes plus itself a multiple of 256. A sum of
            // 1000 leaves 232 and gives 24, and 1000 + 24 = 1024.
            int remainder = byteSum % 256;
            // When the remainder is 0, the value 256 keeps only its low byte and 0 is written.
            byte[] checksumByte = BuildByteArray(256 - remainder, (int)BufferSize.OneByte);
            // Only the first of the four checksum bytes carries the value. The other three stay
            // zero, so they do not change the sum.
            byte[] checksum = new byte[4];
            checksumByte.CopyTo(checksum, 0);
            fileHeader.AddRange(checksum);

            //Trailer
            byte[] trailer = BuildByteArray(42330, (int)BufferSize.TwoBytes);

            // The final order is file header, header record, module records, then the fixed
            // two-byte trailer, even though the file header was built last. The trailer is counted
            // in neither the size nor the checksum.
            List<byte> configFile = new List<byte>();
            configFile.AddRange(fileHeader);
            configFile.AddRange(allBytes);
            configFile.AddRange(moduleConfig);
            configFile.AddRange(trailer);
            return configFile.ToArray();
        }

        /// <summary>
        /// Prepare Force Value list to send into byte array.
        /// </summary>
        /// <param name="forceValueList">Channel details.</param>
        /// <returns>Force value Bytes</returns>
        internal static byte[] PrepareForceValueList(List<ChannelModel> forceValueList)
        {
            // Null and empty lists return null. A list whose channels are all skipped returns an
            // empty array instead.
            if (forceValueList == null || forceValueList.Count <= 0)
            {
                return null;
            }
            List<byte> forceValueBytes = new List<byte>();
            List<byte> forceValueBytesPerChannel = new List<byte>();
            try
            {
                // Channels whose Type does not parse as a ChannelType name are skipped with no
                // output. Enum.TryParse here is case-sensitive.
                foreach (var item in forceValueList)
                {
                    // The per-channel buffer is reused across iterations and cleared before each
                    // use, so a record never carries bytes left over from the previous channel.
                    forceValueBytesPerChannel.Clear();
                    if (Enum.TryParse(item.Type, out ChannelType channelType))
                    {
                        // A channel gets one record unless it is a BITARRAY with a bit list. A
                        // BITARRAY with a null bit list falls back to one whole-channel record.
                        // Each record is 14 bytes: force type 1, offset 4, size 1, value 4,
                        // pending mask 4.
                        if (item.DataType != DataType.BITARRAY.ToString() || item.ChannelBits == null)
                        {
                            PrepareForceValueListPerChannel(item, channelType, ref forceValueBytesPerChannel);
                            forceValueBytes.AddRange(forceValueBytesPerChannel);
                        }
                        else if (item.DataType == DataType.BITARRAY.ToString())
                        {
                            // Bit records are addressed from the channel's ChannelWordOffset,
                            // which steps by 2 for every bit, forced or not. With offset 10 and
                            // bits [null, 1, 0], records are written at 12 and 14, and nothing is
                            // written at 10.
                            var wrodOffset = item.ChannelWordOffset;
                            foreach (var bitChannel in item.ChannelBits)
                            {
                                // Here a forced value of zero still produces a record. The clear
                                // request below emits bits whose value is zero or above.
                                if (bitChannel.ForcedValue != null && bitChannel.ForcedValue >= 0)
                                {
                                    forceValueBytesPerChannel.Clear();
                                    PrepareForceValueListPerChannelBit(bitChannel, wrodOffset, channelType, ref forceValueBytesPerChannel);
                                    forceValueBytes.AddRange(forceValueBytesPerChannel);
                                }
                                wrodOffset += 2;
                            }
                        }

                    }
                }
                return forceValueBytes?.ToArray();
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
        /// Method to Prepare force value for each channel and return by reference.
        /// </summary>
        /// <param name="item">Channel Details.</param>
        /// <param name="channelType">Type of the Channel.</param>
        /// <param name="forceValueBytesPerChannel">Force value Bytes parameter list to be filled.</param>
        private static void PrepareForceValueListPerChannel(ChannelModel item, ChannelType channelType, ref List<byte> forceValueBytesPerChannel)
        {
            //force type
            var forceType = channelType == ChannelType.INPUT ? (byte)ForceType.INPUT_FORCE : (byte)ForceType.OUTPUT_FORCE;
            // Only INPUT channels get the input force code. OUTPUT, INOUT and any other parsed
            // type get the output code.
            forceValueBytesPerChannel.Add(forceType);

            //Offset
            var offsetBytes = channelType == ChannelType.INPUT ? BuildByteArray(item.ChannelBitOffset, 4) : BuildByteArray(item.ChannelWordOffset, 4);
            // Input channels are addressed by bit offset and all others by word offset.
            // PrepareClearForceOutputValueList uses the same rule, so a clear record targets the
            // address the force record used.
            forceValueBytesPerChannel.AddRange(offsetBytes);

            // A DataType that fails to parse leaves datatype at the enum's zero value instead of
            // throwing, and the switch then handles that value like any member. Parsing is
            // case-sensitive.
            Enum.TryParse(item.DataType, out ChannelAndParameterDataType datatype);

            byte size;
            // The size byte is 1, 2 or 4. Types with no case, such as REAL or STRING, get 1, and
            // BITARRAY is sized like WORD at two bytes.
            switch (datatype)
            {
                //size
                case ChannelAndParameterDataType.BOOL:
                    size = (byte)BufferSize.OneByte;
                    break;
                case ChannelAndParameterDataType.BYTE:
                    size = (byte)BufferSize.OneByte;
                    break;
                case ChannelAndParameterDataType.WORD:
                case ChannelAndParameterDataType.BITARRAY:
                    size = (byte)BufferSize.TwoBytes;
                    break;
                case ChannelAndParameterDataType.DWORD:
                    size = (byte)BufferSize.FourBytes;
                    break;
                case ChannelAndParameterDataType.INT:
                    size = (byte)BufferSize.TwoBytes;
                    break;
                case ChannelAndParameterDataType.DINT:
                    size = (byte)BufferSize.FourBytes;
                    break;
                default:
                    size = (byte)BufferSize.OneByte;
                    break;
            }

            forceValueBytesPerChannel.Add(size);

            //ForcedValue
            var forcedValueBytes = BuildByteArray(item.ForcedValue.HasValue ? (long)item.ForcedValue.Value : 0, 4);
            // The value field is four bytes whatever the size byte says. A null ForcedValue is
            // sent as 0, and a BOOL forced to 1 becomes 1, 0, 0, 0.
            forceValueBytesPerChannel.AddRange(forcedValueBytes);

            // Default pending mask for input/output channels
            if (channelType == ChannelType.INOUT)
            {
                // For INOUT channels the PendingMask is overwritten on the model itself, so the
                // channel object passed in keeps -1 after the call. The value -1 is written as
                // four 255 bytes.
                item.PendingMask = -1;
            }

            //Value show in Pending Mask
            var pendingMask = BuildByteArray(item.PendingMask, 4);
            forceValueBytesPerChannel.AddRange(pendingMask);

        }

        /// <summary>
        /// Builds the same 14-byte record as PrepareForceValueListPerChannel for one bit of a
        /// BITARRAY channel. The offset comes from the caller, which advances it per bit, instead
        /// of from the model, and the force type still comes from the parent channel's parsed type.
        /// </summary>
        private static void PrepareForceValueListPerChannelBit(ChannelBitModel item, int offset, ChannelType channelType, ref List<byte> forceValueBytesPerChannel)
        {
            try
            {
                //force type
                var forceType = channelType == ChannelType.INPUT ? (byte)ForceType.INPUT_FORCE : (byte)ForceType.OUTPUT_FORCE;
                forceValueBytesPerChannel.Add(forceType);

                //Offset
                var offsetBytes = BuildByteArray(offset, 4);
                forceValueBytesPerChannel.AddRange(offsetBytes);

                // The DataType read here is the bit's own, not the parent channel's. A failed
                // parse falls back to the enum's zero value, as in the channel version.
                Enum.TryParse(item.DataType, out ChannelAndParameterDataType datatype);

                byte size;
                switch (datatype)
                {
                    //size
                    case ChannelAndParameterDataType.BOOL:
                        size = (byte)BufferSize.OneByte;
                        break;
                    case ChannelAndParameterDataType.BYTE:
                        size = (byte)BufferSize.OneByte;
                        break;
                    case ChannelAndParameterDataType.WORD:
                    case ChannelAndParameterDataType.BITARRAY:
                        size = (byte)BufferSize.TwoBytes;
                        break;
                    case ChannelAndParameterDataType.DWORD:
                        size = (byte)BufferSize.FourBytes;
                        break;
                    case ChannelAndParameterDataType.INT:
                        size = (byte)BufferSize.TwoBytes;
                        break;
                    case ChannelAndParameterDataType.DINT:
                        size = (byte)BufferSize.FourBytes;
                        break;
                    default:
                        size = (byte)BufferSize.OneByte;
                        break;
                }

                forceValueBytesPerChannel.Add(size);

                //ForcedValue
                var forcedValueBytes = BuildByteArray(item.ForcedValue.HasValue ? (long)item.ForcedValue.Value : 0, 4);
                forceValueBytesPerChannel.AddRange(forcedValueBytes);

                // Default pending mask for input/output channels
                if (channelType == ChannelType.INOUT)
                {
                    // The reset changes the bit model itself, just as for whole channels.
                    item.PendingMask = -1;
                }

                //Value show in Pending Mask
                var pendingMask = BuildByteArray(item.PendingMask.Value, 4);
                // PendingMask is read with .Value, so a bit that is not INOUT and has no pending
                // mask throws InvalidOperationException. The catch rethrows it, and
                // PrepareForceValueList catches only argument exceptions, so the force request
                // fails.
                forceValueBytesPerChannel.AddRange(pendingMask);
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Convert a byte array to integer.
        /// </summary>
        /// <param name="ba">Byte array</param>
        /// <returns>integer</returns>
        public static int ByteArrayToInt(byte[] ba)
        {
            // Arrays shorter than four bytes are zero-filled at the end before conversion, so on a
            // little-endian host [1, 2] gives 1 + 2 × 256 = 513 and an empty array gives 0. Longer
            // arrays use only their first four bytes. A null array throws NullReferenceException
            // when Length is read.
            if (ba.Length < (int)BufferSize.FourBytes)
            {
                byte[] tmp = new byte[(int)BufferSize.FourBytes];
                ba.CopyTo(tmp, 0);
                return BitConverter.ToInt32(tmp, 0);
            }
            else
            {
                return BitConverter.ToInt32(ba, 0);
            }
        }

        /// <summary>
        /// Method to prepare ClearForceValue list to send into byte array.
        /// </summary>
        /// <param name="forceValueList">Channel details.</param>
        internal static byte[] PrepareClearForceOutputValueList(List<ChannelModel> forceValueList)
        {
            // Null and empty lists return null, while a list whose Types all fail to parse returns
            // an empty array.
            if (forceValueList == null || forceValueList.Count <= 0)
            {
                return null;
            }
            List<byte> forceValueBytes = new List<byte>();
            List<byte> forceValueBytesPerChannel = new List<byte>();
            try
            {
                foreach (var item in forceValueList)
                {
                    forceValueBytesPerChannel.Clear();
                    // As in PrepareForceValueList, a Type that does not parse skips the channel.
                    // The clear request uses the same 14-byte record, with size, value and pending
                    // mask all zero.
                    if (Enum.TryParse(item.Type, out ChannelType channelType))
                    {
                        // This test is the negation of the one in PrepareForceValueList, so the
                        // same channels take the per-bit path and the whole-channel path in both
                        // requests.
                        if (item.DataType == ChannelAndParameterDataType.BITARRAY.ToString() && item.ChannelBits != null)
                        {
                            var wrodOffset = item.ChannelWordOffset;
                            foreach (var bitChannel in item.ChannelBits)
                            {
                                // Only bits forced with a value of zero or above get a clear record,
                                // and the slot offset still advances for every bit.
                                if (bitChannel.ForcedValue != null && bitChannel.ForcedValue >= 0)
                                {
                                    forceValueBytesPerChannel.Clear();
                                    byte forceType = channelType == ChannelType.INPUT ? (byte)ForceType.INPUT_FORCE : (byte)ForceType.OUTPUT_FORCE;
                                    forceValueBytesPerChannel.Add(forceType);
                                    // Each bit is addressed by the advancing word offset, as in the
                                    // force request.
                                    var offsetBytes = BuildByteArray(wrodOffset, 4);
                                    forceValueBytesPerChannel.AddRange(offsetBytes);
                                    // Size, forced value and pending mask are written as zero
                                    // bytes (1 + 4 + 4), which keeps the bit record at 14 bytes
                                    // like the whole-channel record.
                                    forceValueBytesPerChannel.AddRange(new byte[1]);
                                    forceValueBytesPerChannel.AddRange(new byte[4]);
                                    forceValueBytesPerChannel.AddRange(new byte[4]);
                                    forceValueBytes.AddRange(forceValueBytesPerChannel);
                                }
                                wrodOffset += 2;
                            }
                        }
                        else
                        {
                            //force type
                            byte forceType = channelType == ChannelType.INPUT ? (byte)ForceType.INPUT_FORCE : (byte)ForceType.OUTPUT_FORCE;
                            forceValueBytesPerChannel.Add(forceType);

                            //Offset
                            var offsetBytes = channelType == ChannelType.INPUT ? BuildByteArray(item.ChannelBitOffset, 4) : BuildByteArray(item.ChannelWordOffset, 4);
                            // The offset follows the same rule as the force request, bit offset
                            // for INPUT and word offset otherwise.
                            forceValueBytesPerChannel.AddRange(offsetBytes);

                            //size
                            // size is from valid sizes : 0,1,2,4
                            forceValueBytesPerChannel.AddRange(new byte[1]);

                            //ForcedValue
                            forceValueBytesPerChannel.AddRange(new byte[4]);
                            //Value show in Pending Mask
                            forceValueBytesPerChannel.AddRange(new byte[4]);
                            forceValueBytes.AddRange(forceValueBytesPerChannel);
                        }
                    }
                }
                return forceValueBytes?.ToArray();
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
        /// Create module configuration data for the given IO module.
        /// </summary>
        /// <param name="module">IO module.</param>
        /// <param name="nodeId">Node id of the module.</param>
        /// <returns>Byte List For The Given Module</returns>
        public static List<byte> BuildModuleConfiguration(IOModuleModel module, uint nodeId = 0)
        {
            // Writes the same field sequence as BuildConfigFile's header record, but from an
            // IOModuleModel. The differences are that the position comes from the module, a null
            // slot becomes 255, memory offsets come from module properties, and only visible
            // channels are counted and written.
            List<byte> ModuleData = new List<byte>();

            //Module ID
            byte[] nodeSpecificCharacters = BuildByteArray("M", (int)BufferSize.OneByte);
            ModuleData.AddRange(nodeSpecificCharacters);

            // module.OrderingCode is read before UserName, so a null module throws
            // NullReferenceException here. A null UserName makes UTF8.GetBytes throw below.
            byte[] orderingCodes = BuildByteArray(module.OrderingCode, (int)BufferSize.SixteenBytes);
            var moduleOrderingCodes = new byte[orderingCodes.Length + 1];
            orderingCodes.CopyTo(moduleOrderingCodes, 0);
            ModuleData.AddRange(moduleOrderingCodes);


            var modulesName = BuildByteArray(module?.UserName, (int)BufferSize.ThirtyTwoBytes);
            var moduleNames = new byte[modulesName.Length + 1];
            modulesName.CopyTo(moduleNames, 0);
            ModuleData.AddRange(moduleNames);


            byte[] positions = BuildByteArray(module.Position, (int)BufferSize.TwoBytes);
            ModuleData.AddRange(positions);

            byte[] moduleTypes = BuildByteArray(module.ModuleType, (int)BufferSize.TwoBytes);
            ModuleData.AddRange(moduleTypes);

            int majorValue = 0;
            int minorValue = 0;
            int versionValue = 0;
            int svnValue = 0;
            VersionSplitter(module.VersionInfo, ref majorValue, ref minorValue, ref versionValue, ref svnValue);

            byte[] verMajors = BuildByteArray(majorValue, (int)BufferSize.OneByte);
            byte[] verMinors = BuildByteArray(minorValue, (int)BufferSize.OneByte);
            byte[] verVersions = BuildByteArray(versionValue, (int)BufferSize.OneByte);
            byte[] verSvns = BuildByteArray(svnValue, (int)BufferSize.OneByte);
            ModuleData.AddRange(verSvns);
            ModuleData.AddRange(verVersions);
            ModuleData.AddRange(verMinors);
            ModuleData.AddRange(verMajors);

            byte[] deviceDriverUsed = BuildByteArray(module.DeviceDriverUsed, (int)BufferSize.OneByte);
            ModuleData.AddRange(deviceDriverUsed);

            byte[] deviceSlots = null;
            // A module without a slot number is written as slot 255, here in four bytes and in
            // every parameter record below in one byte.
            if (module.SlotNo != null)
            {
                deviceSlots = BuildByteArray(Convert.ToInt32(module.SlotNo), (int)BufferSize.FourBytes);
            }
            else
            {
                deviceSlots = BuildByteArray(255, (int)BufferSize.FourBytes);
            }
            ModuleData.AddRange(deviceSlots);

            byte[] definedWithStructures = BuildByteArray(module.ModuleDefinedWithStructure, (int)BufferSize.OneByte);
            ModuleData.AddRange(definedWithStructures);
            byte[] moduleOffsetIXs, moduleOffsetSizeIXs, moduleOffsetIWs, moduleOffsetSizeIWs, moduleOffsetQXs,
               moduleOffsetSizeQXs, moduleOffsetQWs, moduleOffsetSizeQWs, reserveds1;
            // A null list writes 32 zero bytes, as in the header record.
            if (module.DeviceMemoryInfo == null)
            {
                moduleOffsetIXs = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                ModuleData.AddRange(moduleOffsetIXs);
                moduleOffsetSizeIXs = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                ModuleData.AddRange(moduleOffsetSizeIXs);
                moduleOffsetIWs = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                ModuleData.AddRange(moduleOffsetIWs);
                moduleOffsetSizeIWs = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                ModuleData.AddRange(moduleOffsetSizeIWs);
                moduleOffsetQXs = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                ModuleData.AddRange(moduleOffsetQXs);
                moduleOffsetSizeQXs = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                ModuleData.AddRange(moduleOffsetSizeQXs);
                moduleOffsetQWs = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                ModuleData.AddRange(moduleOffsetQWs);
                moduleOffsetSizeQWs = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                ModuleData.AddRange(moduleOffsetSizeQWs);
            }
            else if (module.DeviceMemoryInfo.Count >= 4)
            {
                // Four or more entries are enough here, where the header record needs six. Sizes
                // come from entries 0 to 3 by position, while offsets come from the module's
                // ModuleOffsetIX, IW, QX and QW properties instead of from the entries.
                moduleOffsetIXs = BuildByteArray(module.ModuleOffsetIX, (int)BufferSize.FourBytes);
                ModuleData.AddRange(moduleOffsetIXs);

                moduleOffsetSizeIXs = BuildByteArray(module.DeviceMemoryInfo[0].Size, (int)BufferSize.FourBytes);
                ModuleData.AddRange(moduleOffsetSizeIXs);

                moduleOffsetIWs = BuildByteArray(module.ModuleOffsetIW, (int)BufferSize.FourBytes);
                ModuleData.AddRange(moduleOffsetIWs);

                moduleOffsetSizeIWs = BuildByteArray(module.DeviceMemoryInfo[1].Size, (int)BufferSize.FourBytes);
                ModuleData.AddRange(moduleOffsetSizeIWs);

                moduleOffsetQXs = BuildByteArray(module.ModuleOffsetQX, (int)BufferSize.FourBytes);
                ModuleData.AddRange(moduleOffsetQXs);

                moduleOffsetSizeQXs = BuildByteArray(module.DeviceMemoryInfo[2].Size, (int)BufferSize.FourBytes);
                ModuleData.AddRange(moduleOffsetSizeQXs);

                moduleOffsetQWs = BuildByteArray(module.ModuleOffsetQW, (int)BufferSize.FourBytes);
                ModuleData.AddRange(moduleOffsetQWs);

                moduleOffsetSizeQWs = BuildByteArray(module.DeviceMemoryInfo[3].Size, (int)BufferSize.FourBytes);
                ModuleData.AddRange(moduleOffsetSizeQWs);
            }
            else
            {
                // Empty lists and lists of one to three entries also write zeros.
                moduleOffsetIXs = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                ModuleData.AddRange(moduleOffsetIXs);
                moduleOffsetSizeIXs = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                ModuleData.AddRange(moduleOffsetSizeIXs);
                moduleOffsetIWs = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                ModuleData.AddRange(moduleOffsetIWs);
                moduleOffsetSizeIWs = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                ModuleData.AddRange(moduleOffsetSizeIWs);
                moduleOffsetQXs = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                ModuleData.AddRange(moduleOffsetQXs);
                moduleOffsetSizeQXs = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                ModuleData.AddRange(moduleOffsetSizeQXs);
                moduleOffsetQWs = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                ModuleData.AddRange(moduleOffsetQWs);
                moduleOffsetSizeQWs = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                ModuleData.AddRange(moduleOffsetSizeQWs);
            }
            // The same fixed two-byte constant that follows the memory fields in the header
            // record.
            reserveds1 = BuildByteArray(43690, (int)BufferSize.TwoBytes);
            ModuleData.AddRange(reserveds1);

            byte[] statusBytesOffset, statusBytesSize, reserveds2, specificDataSizes;
            if (module.DeviceMemoryInfo != null)
            {
                if (module.DeviceMemoryInfo.Count != 0)
                {
                    foreach (var item in module.DeviceMemoryInfo)
                    {
                        if (item.Name == "Status Bytes (SB)")
                        {
                            // The status-byte offset comes from module.ModuleOffsetSB, while the
                            // size still comes from the matching entry. As in the header record, a
                            // non-empty list without that entry writes neither field, so later
                            // fields move six bytes earlier.
                            statusBytesOffset = BuildByteArray(module.ModuleOffsetSB, (int)BufferSize.FourBytes);
                            ModuleData.AddRange(statusBytesOffset);
                            if (module.SBDisabled)
                            {
                                statusBytesSize = BuildByteArray(item.Size - item.Size, (int)BufferSize.TwoBytes);
                                ModuleData.AddRange(statusBytesSize);
                            }
                            else
                            {
                                statusBytesSize = BuildByteArray(item.Size, (int)BufferSize.TwoBytes);
                                ModuleData.AddRange(statusBytesSize);
                            }
                            break;
                        }
                    }
                }
                else
                {
                    reserveds2 = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                    ModuleData.AddRange(reserveds2);
                    byte[] nodeSpecificModulesSize = BuildByteArray(Constants.ZERO, (int)BufferSize.TwoBytes);
                    ModuleData.AddRange(nodeSpecificModulesSize);
                }

            }
            else
            {
                reserveds2 = BuildByteArray(Constants.ZERO, (int)BufferSize.FourBytes);
                ModuleData.AddRange(reserveds2);
                byte[] nodeSpecificModulesSize = BuildByteArray(Constants.ZERO, (int)BufferSize.TwoBytes);
                ModuleData.AddRange(nodeSpecificModulesSize);
            }

            if (module.DownloadableParameters != null)
            {
                byte[] nodeSpecificParameterCount = BuildByteArray(module.DownloadableParameters.Count, (int)BufferSize.TwoBytes);
                ModuleData.AddRange(nodeSpecificParameterCount);

                // The sorted list replaces the module's list, so the module passed in keeps its
                // parameters ordered by Number after this call.
                module.DownloadableParameters = module.DownloadableParameters.OrderBy(o => o.Number).ToList();
                foreach (var item in module.DownloadableParameters)
                {
                    byte[] index = BuildByteArray(item.Index, (int)BufferSize.TwoBytes);
                    byte[] subIndex = BuildByteArray(Convert.ToInt32(item.SubIndex), (int)BufferSize.OneByte);

                    int slotNumberToAssign;
                    // This depends only on the module, so every record of one module carries the
                    // same slot byte. Slots above 255 keep only their low byte.
                    if (module.SlotNo != null)
                    {
                        slotNumberToAssign = Convert.ToInt32(module.SlotNo);
                    }
                    else
                    {
                        slotNumberToAssign = 255;
                    }
                    byte[] slotNumber = BuildByteArray(slotNumberToAssign, (int)BufferSize.OneByte);

                    List<byte> offset1 = new List<byte>(4);
                    offset1.AddRange(slotNumber);
                    offset1.AddRange(subIndex);
                    offset1.AddRange(index);

                    byte[] paramNo = BuildByteArray(item.Number, (int)BufferSize.TwoBytes);
                    byte[] paramAccess = BuildByteArray(item.Access, (int)BufferSize.OneByte);
                    byte[] data = new byte[10];
                    // Unlike the header record's parameter switch, this one also accepts BYTEARRAY
                    // and ARRAY_OF_BYTE. Upper-casing before parsing makes the match
                    // case-insensitive.
                    ChannelAndParameterDataType dataType = (ChannelAndParameterDataType)Enum.Parse(typeof(ChannelAndParameterDataType), item.DataType.ToUpper());
                    switch ((dataType))
                    {
                        case ChannelAndParameterDataType.BOOL:
                            data = BuildByteArray((int)ChannelAndParameterDataType.BOOL, (int)BufferSize.TwoBytes);
                            break;
                        case ChannelAndParameterDataType.WORD:
                            data = BuildByteArray((int)ChannelAndParameterDataType.WORD, (int)BufferSize.TwoBytes);
                            break;
                        case ChannelAndParameterDataType.DWORD:
                            data = BuildByteArray((int)ChannelAndParameterDataType.DWORD, (int)BufferSize.TwoBytes);
                            break;
                        case ChannelAndParameterDataType.INT:
                            data = BuildByteArray((int)ChannelAndParameterDataType.INT, (int)BufferSize.TwoBytes);
                            break;
                        case ChannelAndParameterDataType.DINT:
                            data = BuildByteArray((int)ChannelAndParameterDataType.DINT, (int)BufferSize.TwoBytes);
                            break;
                        case ChannelAndParameterDataType.BYTE:
                            data = BuildByteArray((int)ChannelAndParameterDataType.BYTE, (int)BufferSize.TwoBytes);
                            break;
                        case ChannelAndParameterDataType.STRING:
                            data = BuildByteArray((int)ChannelAndParameterDataType.STRING, (int)BufferSize.TwoBytes);
                            break;
                        case ChannelAndParameterDataType.REAL:
                            data = BuildByteArray((int)ChannelAndParameterDataType.REAL, (int)BufferSize.TwoBytes);
                            break;
                        case ChannelAndParameterDataType.BYTEARRAY:
                            data = BuildByteArray((int)ChannelAndParameterDataType.BYTEARRAY, (int)BufferSize.TwoBytes);
                            break;
                        case ChannelAndParameterDataType.ARRAY_OF_BYTE:
                            data = BuildByteArray((int)ChannelAndParameterDataType.ARRAY_OF_BYTE, (int)BufferSize.TwoBytes);
                            break;
                        default:
                            throw new ArgumentNullException();
                    }
                    byte[] paramSize = BuildByteArray(item.Size, (int)BufferSize.FourBytes);
                    byte[] sampleValue = new byte[10];

                    int value;
                    // Values are parsed as int here, not long, so text outside the Int32 range
                    // becomes 0, just like non-numeric text.
                    int.TryParse(item.Value, out value);
                    switch (item.DataType.ToUpper())
                    {
                        case EditMethodName.BOOL:
                            sampleValue = BuildByteArray(value, (int)BufferSize.OneByte);
                            break;
                        case EditMethodName.BYTE:
                            sampleValue = BuildByteArray(value, (int)BufferSize.OneByte);
                            break;
                        case EditMethodName.WORD:
                            sampleValue = BuildByteArray(value, (int)BufferSize.TwoBytes);
                            break;
                        case EditMethodName.DWORD:
                            sampleValue = BuildByteArray(value, (int)BufferSize.FourBytes);
                            break;
                        case EditMethodName.INT:
                            sampleValue = BuildByteArray(value, (int)BufferSize.TwoBytes);
                            break;
                        case EditMethodName.DINT:
                            sampleValue = BuildByteArray(value, (int)BufferSize.FourBytes);
                            break;
                        case EditMethodName.REAL:
                            sampleValue = System.BitConverter.GetBytes(float.Parse(item.Value));
                            break;
                        case EditMethodName.STRING:
                            // STRING and BYTEARRAY write the parsed number zero-padded to the
                            // text's length: "12" gives 12, 0 and "abc" gives three zero bytes. A
                            // null Value throws NullReferenceException when Length is read.
                            sampleValue = BuildByteArray(value, item.Value.Length);
                            break;
                        case EditMethodName.BYTEARRAY:
                            sampleValue = BuildByteArray(value, item.Value.Length);
                            break;
                        case EditMethodName.ARRAY_OF_BYTE:
                            // Modbus Query values are space-separated numbers packed into a fixed
                            // 23-byte buffer. Tokens that start at byte 5, 7 or 10 take two bytes
                            // and all others take one, so tokens fill bytes 0–4, 5–6, 7–8, 9,
                            // 10–11 and 12–22, twenty tokens in all. Fewer tokens leave trailing
                            // zeros, and a twenty-first makes Array.Copy throw ArgumentException.
                            if (item.Group == "Modbus Query")
                            {                                
                                var option = 0;
                                sampleValue = new byte[23];//max bytes for modbus query
                                var dataValueSplitsToList = item.Value.Split(' ').ToList();
                                foreach (var value1 in dataValueSplitsToList)
                                {
                                    // The test is on the current byte position, not the token
                                    // count, so each two-byte field moves later tokens one byte
                                    // further: token 5 lands at byte 5 and token 6 at byte 7.
                                    // Two-byte values are in host order, low byte first on a
                                    // little-endian machine.
                                    if (option == 5 || option == 7 || option == 10)
                                    {                                        
                                        // Convert.ToInt32 throws FormatException for a non-numeric
                                        // token. A double space produces an empty token, which
                                        // throws the same way.
                                        Array.Copy(BuildByteArray(Convert.ToInt32(value1), (int)BufferSize.TwoBytes), 0, sampleValue, option, (int)BufferSize.TwoBytes);
                                        option += 2;
                                        continue;
                                    }
                                    Array.Copy(BuildByteArray(Convert.ToInt32(value1), (int)BufferSize.OneByte), 0, sampleValue, option, (int)BufferSize.OneByte);
                                    option++;
                                }
                            }
                            else
                            {
                                // Other ARRAY_OF_BYTE groups use the STRING rule: the parsed
                                // number zero-padded to the text's length.
                                sampleValue = BuildByteArray(value, item.Value.Length);
                            }
                            break;
                        default:
                            throw new ArgumentNullException();
                    }

                    // Records use the header record's layout, 13 fixed bytes and then the value. A
                    // Modbus Query record is therefore 13 + 23 = 36 bytes.
                    List<byte> Sample = new List<byte>();
                    Sample.AddRange(offset1);
                    Sample.AddRange(paramNo);
                    Sample.AddRange(paramAccess);
                    Sample.AddRange(data);
                    Sample.AddRange(paramSize);
                    Sample.AddRange(sampleValue);
                    ModuleData.AddRange(Sample);
                }
            }
            else
            {
                byte[] nodeSpecificParameterCount = BuildByteArray(Constants.ZERO, (int)BufferSize.TwoBytes);
                ModuleData.AddRange(nodeSpecificParameterCount);
            }


            specificDataSizes = BuildByteArray(Constants.SpecificDataSize, (int)BufferSize.FourBytes);
            ModuleData.AddRange(specificDataSizes);

            //Only visible process data channels are counted
            if (module.ProcessDataChannels != null && !Constants.IsGxWorksProjectUploaded)
            {
                // Channels are counted and written only when the shared static flag
                // Constants.IsGxWorksProjectUploaded is false. When it is set the count is zero
                // and no channel records follow, so the output depends on that global state as
                // well as on the module.
                byte[] noOfChannels = BuildByteArray(module.ProcessDataChannels.Where(ch => ch.IsVisible).Count(), (int)BufferSize.TwoBytes);
                ModuleData.AddRange(noOfChannels);
            }
            else
            {
                byte[] noOfChannels = BuildByteArray(Constants.ZERO, (int)BufferSize.TwoBytes);
                ModuleData.AddRange(noOfChannels);
            }

            // The sub-module count is a constant from Constants and does not depend on the module.
            byte[] nbOfSubModules = BuildByteArray(Constants.NumberOfSubModulesToIOModules, (int)BufferSize.TwoBytes);
            ModuleData.AddRange(nbOfSubModules);

            if (module.ProcessDataChannels != null && !Constants.IsGxWorksProjectUploaded)
            {
                List<byte> formattingList = new List<byte>();

                // The visible channels are filtered with the same predicate used for the count, so
                // the count written above matches the number of records. Hidden channels neither
                // appear nor use up a channel number.
                var processDataChannels = new List<ChannelModel>(module.ProcessDataChannels.Where(ch => ch.IsVisible).ToList());
                int index = 0;
                foreach (var item in processDataChannels)
                {
                    // Channel numbers run from 1 over visible channels only: for channels
                    // [visible, hidden, visible] the two records get numbers 1 and 2.
                    index++;
                    byte[] requiredBit = BuildByteArray("C", (int)BufferSize.OneByte);
                    byte[] requiredChannelId = BuildByteArray(item.Id, (int)BufferSize.FourBytes);
                    byte[] requiredChannelNumber = BuildByteArray(index, (int)BufferSize.TwoBytes);
                    byte[] requiredDirection = BuildByteArray(item.Direction, (int)BufferSize.FourBytes);
                    byte[] requireDataType;

                    // BYTEARRAY and BITARRAY are also accepted here.
                    ChannelAndParameterDataType dataType = (ChannelAndParameterDataType)Enum.Parse(typeof(ChannelAndParameterDataType), item.DataType, true);
                    // The name is parsed with case ignored instead of being upper-cased. A name
                    // that is not a member throws ArgumentException, and members with no case
                    // below throw ArgumentNullException.
                    switch (dataType)
                    {
                        case ChannelAndParameterDataType.BOOL:
                            requireDataType = BuildByteArray((int)ChannelAndParameterDataType.BOOL, (int)BufferSize.TwoBytes);
                            break;
                        case ChannelAndParameterDataType.INT:
                            requireDataType = BuildByteArray((int)ChannelAndParameterDataType.INT, (int)BufferSize.TwoBytes);
                            break;
                        case ChannelAndParameterDataType.REAL:
                            requireDataType = BuildByteArray((int)ChannelAndParameterDataType.REAL, (int)BufferSize.TwoBytes);
                            break;
                        case ChannelAndParameterDataType.STRING:
                            requireDataType = BuildByteArray((int)ChannelAndParameterDataType.STRING, (int)BufferSize.TwoBytes);
                            break;
                        case ChannelAndParameterDataType.DINT:
                            requireDataType = BuildByteArray((int)ChannelAndParameterDataType.DINT, (int)BufferSize.TwoBytes);
                            break;
                        case ChannelAndParameterDataType.BYTE:
                            requireDataType = BuildByteArray((int)ChannelAndParameterDataType.BYTE, (int)BufferSize.TwoBytes);
                            break;
                        case ChannelAndParameterDataType.DWORD:
                            requireDataType = BuildByteArray((int)ChannelAndParameterDataType.DWORD, (int)BufferSize.TwoBytes);
                            break;
                        case ChannelAndParameterDataType.WORD:
                            requireDataType = BuildByteArray((int)ChannelAndParameterDataType.WORD, (int)BufferSize.TwoBytes);
                            break;
                        case ChannelAndParameterDataType.BYTEARRAY:
                            requireDataType = BuildByteArray((int)ChannelAndParameterDataType.BYTEARRAY, (int)BufferSize.TwoBytes);
                            break;
                        case ChannelAndParameterDataType.BITARRAY:
                            requireDataType = BuildByteArray((int)ChannelAndParameterDataType.BITARRAY, (int)BufferSize.TwoBytes);
                            break;
                        default:
                            throw new ArgumentNullException();
                    }
                    byte[] requiredCyclicBitOffset = BuildByteArray(item.ChannelBitOffset, (int)BufferSize.FourBytes);
                    byte[] requiredCyclicByteOffset = BuildByteArray(item.ChannelWordOffset, (int)BufferSize.FourBytes);
                    byte[] reserved = BuildByteArray(Constants.ZERO, (int)BufferSize.TwoBytes);
                    formattingList.AddRange(requiredBit);
                    formattingList.AddRange(requiredChannelId);
                    formattingList.AddRange(requiredChannelNumber);
                    formattingList.AddRange(requiredDirection);
                    formattingList.AddRange(requireDataType);
                    formattingList.AddRange(requiredCyclicBitOffset);
                    formattingList.AddRange(requiredCyclicByteOffset);
                    formattingList.AddRange(reserved);
                }
                ModuleData.AddRange(formattingList);
            }

            return ModuleData;
        }

        /// <summary>
        /// Method to Prepare Online Parameter list to send into byte array.
        /// </summary>
        /// <param name="parametersData">Module number and parameter details.</param>
        internal static byte[] PrepareOnlineEditedParametersList(List<KeyValuePair<int, IXRIFEN.MIO.DataControlLogic.Models.ParameterModel>> parametersData)
        {
            // Null and empty input return null, as in the list overload.
            if (parametersData == null || parametersData.Count <= 0)
            {
                return null;
            }
            List<byte> parameterCollection = new List<byte>();
            try
            {
                // Each pair becomes a ten-byte record: the module byte, then module, subindex and
                // two-byte index, then size 1 and value 4. The module number therefore appears
                // twice, and the index comes last, the reverse of the list overload's order.
                foreach (KeyValuePair<int, IXRIFEN.MIO.DataControlLogic.Models.ParameterModel> item in parametersData)
                {
                    var moduleNo = BuildByteArray(item.Key, (int)BufferSize.OneByte);
                    parameterCollection.AddRange(moduleNo);//build modulenumber 1 byte
                    var parameter = item.Value;
                    var parameterIndex = BuildByteArray(parameter.Index, (int)BufferSize.TwoBytes);
                    var parameterSubIndex = BuildByteArray(parameter.SubIndex, (int)BufferSize.OneByte);
                    //Index-1 :
                    //byte 1: modulenumber
                    //byte 2: subindex
                    //last 2 bytes: index.
                    List<byte> parameterIndex1 = new List<byte>(4);
                    parameterIndex1.AddRange(moduleNo);
                    parameterIndex1.AddRange(parameterSubIndex);
                    parameterIndex1.AddRange(parameterIndex);
                    parameterCollection.AddRange(parameterIndex1);
                    //Index-2 :
                    //Size - 1 byte
                    //Value
                    byte[] sampleSize = BuildByteArray(parameter.Size, (int)BufferSize.OneByte);
                    parameterCollection.AddRange(sampleSize);
                    // As in the list overload, the value is a number in four bytes.
                    long.TryParse(parameter.OnlineValue, out long onlineValue);
                    byte[] sampleValue = BuildByteArray(onlineValue, (int)BufferSize.FourBytes);
                    parameterCollection.AddRange(sampleValue);
                }
                return parameterCollection.ToArray();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Method to Prepare Online Parameter status list to send into byte array.
        /// </summary>
        /// <param name="parametersData">Module number and parameter details.</param>
        internal static byte[] PrepareOnlineEditedParametersStatusServiceDataList(List<KeyValuePair<int, IXRIFEN.MIO.DataControlLogic.Models.ParameterModel>> parametersData)
        {
            // Null and empty input return null.
            if (parametersData == null || parametersData.Count <= 0)
            {
                return null;
            }
            List<byte> parameterCollection = new List<byte>();
            try
            {
                // Each pair gives five bytes: the module byte, then the same four-byte module,
                // subindex and index key as the edit request, with no size or value. Two pairs
                // give 10 bytes.
                foreach (KeyValuePair<int, IXRIFEN.MIO.DataControlLogic.Models.ParameterModel> item in parametersData)
                {
                    var moduleNo = BuildByteArray(item.Key, (int)BufferSize.OneByte);
                    parameterCollection.AddRange(moduleNo);//build modulenumber 1 byte
                    var parameter = item.Value;
                    var parameterIndex = BuildByteArray(parameter.Index, (int)BufferSize.TwoBytes);
                    var parameterSubIndex = BuildByteArray(parameter.SubIndex, (int)BufferSize.OneByte);
                    //Index-1 :
                    //byte 1: modulenumber
                    //byte 2: subindex
                    //last 2 bytes: index.
                    List<byte> parameterIndex1 = new List<byte>(4);
                    parameterIndex1.AddRange(moduleNo);
                    parameterIndex1.AddRange(parameterSubIndex);
                    parameterIndex1.AddRange(parameterIndex);
                    parameterCollection.AddRange(parameterIndex1);
                }
                return parameterCollection.ToArray();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Method to Prepare clear parameter list to send into byte array.
        /// </summary>
        /// <param name="parameterList">Module number and parameter details.</param>
        public static byte[] PrepareClearParameterList(List<KeyValuePair<int, IXRIFEN.MIO.DataControlLogic.Models.ParameterModel>> parameterList)
        {
            List<byte> parameterCollection = new List<byte>();
            // Null or empty input returns an empty array here, not null as in the other parameter
            // builders, so this method never returns null.
            if (parameterList == null || parameterList.Count <= 0)
            {
                return parameterCollection.ToArray();
            }
            try
            {
                // Each pair gives exactly four bytes: module, subindex, then the two-byte index,
                // with the module byte written only once. Three pairs give 12 bytes.
                foreach (KeyValuePair<int, IXRIFEN.MIO.DataControlLogic.Models.ParameterModel> item in parameterList)
                {
                    var moduleNo = BuildByteArray(item.Key, (int)BufferSize.OneByte);
                    var parameter = item.Value;
                    var parameterIndex = BuildByteArray(parameter.Index, (int)BufferSize.TwoBytes);
                    var parameterSubIndex = BuildByteArray(parameter.SubIndex, (int)BufferSize.OneByte);
                    //Index-1 :
                    //byte 1: modulenumber
                    //byte 2: subindex
                    //last 2 bytes: index.
                    List<byte> parameterIndex1 = new List<byte>(4);
                    parameterIndex1.AddRange(moduleNo);
                    parameterIndex1.AddRange(parameterSubIndex);
                    parameterIndex1.AddRange(parameterIndex);
                    parameterCollection.AddRange(parameterIndex1);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return parameterCollection.ToArray();
        }

        /// <summary>
        /// Method to Prepare send SDO Service List into byte array.
        /// </summary>
        /// <param name="slotNumber">Port No Where the device is connected.</param>
        /// <param name="index">index</param>
        /// <param name="subIndex">subIndex.</param>
        /// <param name="length">Size of data</param>
        /// <param name="data">Data details.</param>
        public static byte[] PrepareSDOServiceDataList(int slotNumber, int index, int subIndex, int length, byte[] data)
        {
            // The layout is slot 1, index 2, subindex 1, then an optional two-byte length and the
            // raw data. With slot 3, index 4096, subindex 0, length 2 and data [5, 6], a
            // little-endian host produces 3, 0, 16, 0, 2, 0, 5, 6.
            List<byte> sdoParameters = new List<byte>();
         
            try
            {
                var slotNoArray = BuildByteArray(slotNumber, (int)BufferSize.OneByte);
                var indexArray = BuildByteArray(index, (int)BufferSize.TwoBytes);
                var subIndexArray = BuildByteArray(subIndex, (int)BufferSize.OneByte);
                if (!BitConverter.IsLittleEndian)
                {
                    Array.Reverse(indexArray);
                }
                //Index-1 :
                //first 1 bytes: slotnumber
                //byte 2-3: index
                //byte 4 :subindex
                sdoParameters.AddRange(slotNoArray);
                sdoParameters.AddRange(indexArray);
                sdoParameters.AddRange(subIndexArray);
                //Index-2 :
                //byte # 1 - 2 : length
                //following bytes : data
                if (length >= 0)
                {
                    // A negative length leaves out the length field, which makes the packet two
                    // bytes shorter, while the data is still appended.
                    var lenByte = BuildByteArray(length, (int)BufferSize.TwoBytes);
                    sdoParameters.AddRange(lenByte);
                }
                // Null data adds nothing, so the packet ends after the length field, or after the
                // subindex when the length was negative.
                if (data != null)
                {
                    sdoParameters.AddRange(data);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return sdoParameters.ToArray();
        }


        /// <summary>
        ///Method to Prepare send Extended SDO Service List with  Dynamic storage into byte array.
        /// </summary>
        /// <param name="slotNumber">Port No Where the device is connected.</param>
        /// <param name="index">index</param>
        /// <param name="subIndex">subIndex.</param>
        /// <param name="ResponseSize">Size of the expected response.</param>
        /// <param name="CommandSize">Size of the command.</param>
        /// <param name="data">Data details.</param>

        public static byte[] PrepareSDOExtendedServiceDataList(int slotNumber, int index, int subIndex, int ResponseSize, int CommandSize, byte[] data)
        {
            // The layout is slot 1, index 2, subindex 1, response size 2, command size 1, then the
            // data, so seven bytes come before the payload. Sizes are cut to their field width, so
            // a CommandSize of 300 is sent as 44.
            List<byte> sdoParameters = new List<byte>();

            try
            {
                var slotNoArray = BuildByteArray(slotNumber, (int)BufferSize.OneByte);
                var indexArray = BuildByteArray(index, (int)BufferSize.TwoBytes);
                var subIndexArray = BuildByteArray(subIndex, (int)BufferSize.OneByte);
                var responseSize = BuildByteArray(ResponseSize, (int)BufferSize.TwoBytes);
                var commandSize = BuildByteArray(CommandSize, (int)BufferSize.OneByte);
                if (!BitConverter.IsLittleEndian)
                {
                    Array.Reverse(indexArray);
                }                
                sdoParameters.AddRange(slotNoArray);
                sdoParameters.AddRange(indexArray);
                sdoParameters.AddRange(subIndexArray);
                sdoParameters.AddRange(responseSize);
                sdoParameters.AddRange(commandSize);
                if (data != null)
                {
                    sdoParameters.AddRange(data);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return sdoParameters.ToArray();
        }



        #endregion

        #region Private Methodss
        /// <summary>
        /// Prepare a byte array out of the passed string.
        /// <para>IMPORTANT: Make sure to change the number of bytes needed in BufferSize and Create a variable for the size.</para>
        /// <para>Add this variable to the collection list. </para>
        /// </summary>
        /// <param name="fieldName">Field name whose byte array has to be created.</param>
        /// <param name="noOfBytesAllowed">Number of bytes allowed for the passed value.</param>
        /// <returns>Create Bytes based on parameters passes.</returns>
        private static byte[] BuildByteArray(string fieldName, int noOfBytesAllowed)
        {
            try
            {
                // Text is encoded as UTF-8, then zero-padded or cut to exactly noOfBytesAllowed
                // bytes: "AB" with width 4 gives 65, 66, 0, 0. Text that exactly fills the width
                // has no zero after it. A null string throws ArgumentNullException.
                byte[] totalBytes = System.Text.Encoding.UTF8.GetBytes(fieldName);
                int noOfBytes = totalBytes.Length;

                if (noOfBytes != noOfBytesAllowed)
                {
                    if (noOfBytes < noOfBytesAllowed)
                    {
                        byte[] bytes = new byte[noOfBytesAllowed];
                        totalBytes.CopyTo(bytes, 0);
                        return bytes;
                    }
                    else
                    {
                        byte[] bytes = new byte[noOfBytesAllowed];
                        Array.Copy(totalBytes, bytes, noOfBytesAllowed);
                        return bytes;
                    }
                }
                return totalBytes;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Prepare a byte array out of the passed string array.
        /// <para>IMPORTANT: Make sure to change the number of bytes needed in BufferSize and Create a variable for the size.</para>
        /// <para>Add this variable to the collection list. </para>
        /// </summary>
        /// <param name="fieldName">Field name whose byte array has to be created.</param>
        /// <param name="noOfBytesAllowed">Number of bytes allowed for the passed value.</param>
        /// <returns>Create Bytes based on parameters passes.</returns>
        private static byte[] BuildByteArray(string[] fieldName, int noOfBytesAllowed)
        {
            try
            {
                byte[] allBytes = new byte[noOfBytesAllowed];
                Array.Copy(fieldName, 0, allBytes, 0, fieldName.Length);
                return allBytes;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Prepare a byte array out of the passed integer.
        /// <para>IMPORTANT: Make sure to change the number of bytes needed in BufferSize and Create a variable for the size.</para>
        /// <para>Add this variable to the collection list. </para>
        /// </summary>
        /// <param name="fieldName">Field name whose byte array has to be created.</param>
        /// <param name="noOfBytesAllowed">Number of bytes allowed for the passed value.</param>
        /// <returns>Create Bytes based on parameters passes.</returns>
        private static byte[] BuildByteArray(int fieldName, int noOfBytesAllowed)
        {
            try
            {
                // BitConverter gives the four bytes in host order, low byte first on a
                // little-endian machine. Wider fields get zero bytes after the value and narrower
                // ones keep the leading bytes: 300 in one byte becomes 44, and 258 in two bytes
                // becomes 2, 1.
                byte[] totalBytes = BitConverter.GetBytes(fieldName);
                int noOfBytes = totalBytes.Length;

                if (noOfBytes != noOfBytesAllowed)
                {
                    if (noOfBytes < noOfBytesAllowed)
                    {
                        // The extra bytes are zeros even for negative values: -1 widened to eight
                        // bytes is four 255 bytes followed by four zeros.
                        byte[] bytes = new byte[noOfBytesAllowed];
                        totalBytes.CopyTo(bytes, Constants.ZERO);
                        return bytes;
                    }
                    else
                    {
                        byte[] bytes = new byte[noOfBytesAllowed];
                        Array.Copy(totalBytes, bytes, noOfBytesAllowed);
                        return bytes;
                    }
                }

                return totalBytes;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Prepare a byte array out of the passed int64.
        /// <para>IMPORTANT: Make sure to change the number of bytes needed in BufferSize and Create a variable for the size.</para>
        /// <para>Add this variable to the collection list. </para>
        /// </summary>
        /// <param name="fieldName">Field name whose byte array has to be created.</param>
        /// <param name="noOfBytesAllowed">Number of bytes allowed for the passed value.</param>
        /// <returns>Create Bytes based on parameters passes.</returns>
        private static byte[] BuildByteArray(long fieldName, int noOfBytesAllowed)
        {
            try
            {
                // The same rule applied to the eight bytes of a long, so narrowing keeps the
                // low-order bytes on a little-endian host: 70000 in two bytes becomes 112, 17,
                // which is 4464, the value modulo 65536.
                byte[] totalBytes = BitConverter.GetBytes(fieldName);
                int noOfBytes = totalBytes.Length;

                if (noOfBytes != noOfBytesAllowed)
                {
                    if (noOfBytes < noOfBytesAllowed)
                    {
                        byte[] bytes = new byte[noOfBytesAllowed];
                        totalBytes.CopyTo(bytes, Constants.ZERO);
                        return bytes;
                    }
                    else
                    {
                        byte[] bytes = new byte[noOfBytesAllowed];
                        Array.Copy(totalBytes, bytes, noOfBytesAllowed);
                        return bytes;
                    }
                }

                return totalBytes;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Method to prepare slave identification array.
        /// </summary>
        /// <param name="portIndex">Port of the Slave.</param>
        /// <param name="slaveParameter">Slave parameter details.</param>
        /// <returns>Slave identity List</returns>
        private static List<byte> PrepareSlaveIdentificationArray(byte portIndex, List<IXRIFEN.MIO.DataControlLogic.Models.ParameterModel> slaveParameter)
        {
            try
            {
                // Returns null for a null or empty list and when the first value's text is empty.
                // Otherwise it needs at least ten entries, or reading slaveParameter[9] throws
                // ArgumentOutOfRangeException.
                if (slaveParameter == null || slaveParameter.Count <= 0)
                {
                    return null;
                }
                if (slaveParameter[0].Value.ToString() == string.Empty)
                {
                    return null;
                }

                // The record is the one-byte port followed by the ten values in list order with
                // widths 2, 4, 15, 1, 1, 1, 2, 1, 1 and 10, 39 bytes in all. Which BuildByteArray
                // overload runs for each value depends on the type of Value.
                List<byte> slaveConfig = new List<byte>();
                slaveConfig.AddRange(BuildByteArray(portIndex, (int)BufferSize.OneByte));
                slaveConfig.AddRange(BuildByteArray(slaveParameter[0].Value, (int)BufferSize.TwoBytes));
                slaveConfig.AddRange(BuildByteArray(slaveParameter[1].Value, (int)BufferSize.FourBytes));
                slaveConfig.AddRange(BuildByteArray(slaveParameter[2].Value, (int)BufferSize.FifteenBytes));
                slaveConfig.AddRange(BuildByteArray(slaveParameter[3].Value, (int)BufferSize.OneByte));
                slaveConfig.AddRange(BuildByteArray(slaveParameter[4].Value, (int)BufferSize.OneByte));
                slaveConfig.AddRange(BuildByteArray(slaveParameter[5].Value, (int)BufferSize.OneByte));
                slaveConfig.AddRange(BuildByteArray(slaveParameter[6].Value, (int)BufferSize.TwoBytes));
                slaveConfig.AddRange(BuildByteArray(slaveParameter[7].Value, (int)BufferSize.OneByte));
                slaveConfig.AddRange(BuildByteArray(slaveParameter[8].Value, (int)BufferSize.OneByte));
                slaveConfig.AddRange(BuildByteArray(slaveParameter[9].Value, (int)BufferSize.TenBytes));
                return slaveConfig;
            }
            catch (Exception)
            {
                throw;
            }
         
        }
        #endregion
    }
}
