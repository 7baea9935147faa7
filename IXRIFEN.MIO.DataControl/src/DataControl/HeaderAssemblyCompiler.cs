/*
 * Serializes a base rack assembly into one byte array: a fixed 26-byte file header, then the byte
 * blocks for the base rack, power supplies, header modules, adapter and I/O modules, then a
 * two-byte footer. BuildConfigFileForBaseRack picks modules by fixed slot numbers (129–133) and
 * passes them to BuildConfigFile. BuildConfigFile builds each block with BuildBaseRackConfig,
 * BuildHeaderConfig or DataControlLogic.Compiler.BuildModuleConfiguration. It then totals their
 * lengths and byte sums to fill the header's size and checksum fields. Every numeric field goes
 * through the BuildByteArray overloads, which pad or truncate the BitConverter bytes (least
 * significant byte first on little-endian machines) to a fixed width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControlLogic.Models;
using System.IO;
using ModuleModel = IXRIFEN.MIO.DataControlLogic.Models.ModuleModel;
using IXRIFEN.MIO.Infrastructure;

namespace IXRIFEN.MIO.DataControl
{
    /// <summary>
    /// Stateless static builder; the only shared state it reads is
    /// Constants.IsGxWorksProjectUploaded and Constants.SpecificDataSize, so output for the same
    /// models can change when those globals change.
    /// </summary>
    public class HeaderAssemblyCompiler
    {
        /// <summary>
        /// Slots 129 to 133 hold the main power supply, redundant power supply, main header,
        /// redundant header and adapter, matching the node ids that BuildConfigFile later writes
        /// for each. FirstOrDefault takes the first module when a slot number appears twice, and
        /// gives null when the slot is empty.
        /// </summary>
        public static byte[] BuildConfigFileForBaseRack(BaseRackModel baseRack)
        {
            var mainPSModule = baseRack.AssemblyModules.FirstOrDefault(x => x.SlotNo == 129);
            var redundantPSModule = baseRack.AssemblyModules.FirstOrDefault(x => x.SlotNo == 130);
            // The main header is required: a module in slot 131 that is not a HeaderModel makes
            // this cast throw InvalidCastException. An empty slot gives null, and BuildConfigFile
            // then fails when it reads mainHeader.ByteOrder and when BuildHeaderConfig reads its
            // fields.
            var mainHeader = (HeaderModel)baseRack.AssemblyModules.FirstOrDefault(x => x.SlotNo == 131);

            var redundantheader = baseRack.AssemblyModules.FirstOrDefault(x => x.SlotNo == 132);
            var adapterModule = baseRack.AssemblyModules.FirstOrDefault(x => x.SlotNo == 133);
            return BuildConfigFile(baseRack, mainPSModule, redundantPSModule, mainHeader, redundantheader, adapterModule);
        }
        /// <summary>
        /// Builds every section first, because the header section needs the total length and byte
        /// sum of all the others before it can be finished. Null optional modules simply leave
        /// their section out. The resulting order is header, base rack, main PS, redundant PS, main
        /// header, redundant header, adapter, I/O modules, footer.
        /// </summary>
        public static byte[] BuildConfigFile(BaseRackModel baseRackModule, ModuleModel mainPSModule, ModuleModel redundantPSModule, HeaderModel mainHeader, ModuleModel redundantheader, ModuleModel adapterModule)
        {
            List<byte> configFile = new List<byte>();
            try
            {
                List<byte> mainPowerSupplyBytes = null;
                List<byte> reducndanctPowerSupplyBytes = null;
                List<byte> adapterBytes = null;
                List<byte> redundantHeaderBytes = null;
                // The base rack block is always present; it is built from the rack model alone,
                // with no node id.
                List<byte> baseRackBytes = BuildBaseRackConfig(baseRackModule);
                // A power supply is written only if it is an IOModuleModel; a module of any other
                // type in slots 129 or 130 is skipped silently, as if the slot were empty.
                if (mainPSModule != null && mainPSModule is IOModuleModel)
                {
                    mainPowerSupplyBytes = BuildPowerSupplyConfig(mainPSModule as IOModuleModel, 129);
                }

                if (redundantPSModule != null && redundantPSModule is IOModuleModel)
                {
                    reducndanctPowerSupplyBytes = BuildPowerSupplyConfig(redundantPSModule as IOModuleModel, 130);
                }
                // The I/O module count goes into the header block's "number of modules" field, so
                // it must match the number of module blocks appended below.
                List<byte> mainHeaderBytes = BuildHeaderConfig(mainHeader, baseRackModule.IOModuleCollection.Count, 131);
                // A redundant header may be either a full HeaderModel (built like the main header
                // with node id 132) or a plain IOModuleModel built by the shared module compiler;
                // any other type leaves the section out.
                if (redundantheader != null)
                {
                    if (redundantheader is HeaderModel)
                        redundantHeaderBytes = BuildHeaderConfig(redundantheader as HeaderModel, baseRackModule.IOModuleCollection.Count, 132);
                    else if (redundantheader is IOModuleModel)
                        redundantHeaderBytes = DataControlLogic.Compiler.BuildModuleConfiguration(redundantheader as IOModuleModel, 132);
                }

                if (adapterModule != null && adapterModule is IOModuleModel)
                {
                    adapterBytes = BuildAdapterConfig(adapterModule as IOModuleModel, 133);
                }

                // All rack I/O modules are built with node id 0, in collection order; the foreach
                // cast throws InvalidCastException if the collection holds anything that is not an
                // IOModuleModel.
                List<byte> ioModuleBytes = new List<byte>();
                foreach (IOModuleModel item in baseRackModule.IOModuleCollection)
                {
                    ioModuleBytes.AddRange(DataControlLogic.Compiler.BuildModuleConfiguration(item, 0));
                }
                List<byte> headerSection = new List<byte>();
                // The 12-character marker string is cut to its first nine UTF-8 bytes by
                // BuildByteArray, so only those nine bytes start the file.
                byte[] cookieBytes = BuildByteArray("IXRIFENConfg", 9);
                headerSection.AddRange(cookieBytes);
                // One byte only: whatever ByteOrder encodes to is truncated or padded to a single
                // byte.
                byte[] byteCodeBytes = BuildByteArray(mainHeader.ByteOrder, 1);
                headerSection.AddRange(byteCodeBytes);
                // Four zero bytes; with the 9 + 1 bytes before, the header so far is 14 bytes
                // long.
                byte[] previousAssemblyAndVersionNumberBytes = BuildByteArray(0, 4);
                headerSection.AddRange(previousAssemblyAndVersionNumberBytes);

                // Total size of every module section (footer excluded); null sections add nothing.
                int assemblySize = 0;
                if (baseRackBytes != null)
                    assemblySize += baseRackBytes.Count;
                if (mainPowerSupplyBytes != null)
                    assemblySize += mainPowerSupplyBytes.Count;
                if (reducndanctPowerSupplyBytes != null)
                    assemblySize += reducndanctPowerSupplyBytes.Count;
                if (mainHeaderBytes != null)
                    assemblySize += mainHeaderBytes.Count;
                if (redundantHeaderBytes != null)
                    assemblySize += redundantHeaderBytes.Count;

                if (adapterBytes != null)
                    assemblySize += adapterBytes.Count;
                if (ioModuleBytes != null)
                    assemblySize += ioModuleBytes.Count;

                //Systemname
                assemblySize = assemblySize + 26;

                // Stored in 4 bytes; e.g. module sections totalling 1000 bytes give 1026, written
                // as the low four bytes of the int.
                byte[] headerBytes = BuildByteArray(assemblySize, 4);

                headerSection.AddRange(headerBytes);
                // Constant value 2 written as a 4-byte field; the header is 22 bytes once this is
                // added.
                byte[] reserved = BuildByteArray(2, 4);
                headerSection.AddRange(reserved);


                // Plain sum of every byte in all module sections plus the 22 header bytes written
                // so far; the footer is not included. An int cannot overflow here for any
                // realistic file, since each byte adds at most 255.
                int headerChecksum = 0;
                if (baseRackBytes != null)
                {
                    foreach (var b in baseRackBytes)
                    {
                        headerChecksum += b;
                    }
                }
                if (mainPowerSupplyBytes != null)
                {
                    foreach (var b in mainPowerSupplyBytes)
                    {
                        headerChecksum += b;
                    }
                }
                if (reducndanctPowerSupplyBytes != null)
                {
                    foreach (var b in reducndanctPowerSupplyBytes)
                    {
                        headerChecksum += b;
                    }
                }
                if (mainHeaderBytes != null)
                {
                    foreach (var b in mainHeaderBytes)
                    {
                        // Convert.ToInt16 of a byte gives the same value, so this loop sums
                        // exactly like the others.
                        headerChecksum += Convert.ToInt16(b);
                    }
                }
                if (redundantHeaderBytes != null)
                {
                    foreach (var b in redundantHeaderBytes)
                    {
                        headerChecksum += b;
                    }
                }
                if (adapterBytes != null)
                {
                    foreach (var b in adapterBytes)
                    {
                        headerChecksum += b;
                    }
                }
                if (ioModuleBytes != null)
                {
                    foreach (var b in ioModuleBytes)
                    {
                        headerChecksum += b;
                    }
                }
                if (headerSection != null)
                {
                    foreach (var b in headerSection)
                    {
                        headerChecksum += b;
                    }
                }

                // Picks the byte that brings the total to a multiple of 256. E.g. sum 1000: 1000 %
                // 256 = 232, so 256 − 232 = 24. If the sum is already a multiple of 256 the result
                // is 256, and BuildByteArray keeps only its low byte, which is 0.
                int headerRemainingBytes = 256 - (headerChecksum % 256);
                byte[] headerTrailer = BuildByteArray(headerRemainingBytes, 1);
                // The checksum byte is followed by three zeros to fill a 4-byte field, giving the
                // 26-byte header that assemblySize assumed above.
                byte[] headerFillerBytes = new byte[4] { headerTrailer[0], 0, 0, 0 };
                headerSection.AddRange(headerFillerBytes);

                //File Footer
                byte[] footerBytes = BuildByteArray(42330, 2);

                // The append order must match the order the size and checksum were computed over
                // only in content, but a reader of the file depends on this exact sequence of
                // sections.
                if (headerSection != null)
                {
                    configFile.AddRange(headerSection);
                }
                if (baseRackBytes != null)
                {
                    configFile.AddRange(baseRackBytes);
                }
                if (mainPowerSupplyBytes != null)
                {
                    configFile.AddRange(mainPowerSupplyBytes);
                }
                if (reducndanctPowerSupplyBytes != null)
                {
                    configFile.AddRange(reducndanctPowerSupplyBytes);
                }
                if (mainHeaderBytes != null)
                {
                    configFile.AddRange(mainHeaderBytes);
                }
                if (redundantHeaderBytes != null)
                {
                    configFile.AddRange(redundantHeaderBytes);
                }
                if (adapterBytes != null)
                {
                    configFile.AddRange(adapterBytes);
                }
                if (ioModuleBytes != null)
                {
                    configFile.AddRange(ioModuleBytes);
                }
                if (footerBytes != null)
                {
                    configFile.AddRange(footerBytes);
                }
            }
            catch (Exception)
            {

                throw;
            }

            // Any exception from a section builder propagates to the caller; no partial array is
            // returned.
            return configFile.ToArray();
        }

        /// <summary>
        /// Adapter blocks use the shared module compiler; the caller passes node id 133 for the
        /// adapter slot.
        /// </summary>
        private static List<byte> BuildAdapterConfig(IOModuleModel adapterModule, uint nodeId)
        {
            return DataControlLogic.Compiler.BuildModuleConfiguration(adapterModule, nodeId);
        }

        /// <summary>
        /// Writes a header module block in a fixed field order. The fields are tag, ordering code,
        /// name, slot, type, version, driver, node id, structure flag, memory map, reserved word,
        /// status-byte area, parameters, specific data size, channel count, rack module count and
        /// channel records. Several fields are variable-length (parameters, channels), so a reader
        /// must walk them in this order. It also reorders selectedHeader.DownloadableParameters in
        /// place as a side effect.
        /// </summary>
        private static List<byte> BuildHeaderConfig(HeaderModel selectedHeader, int ioModuleCount, uint nodeId = 0)
        {
            List<byte> configByte = new List<byte>();

            //Module Type - 
            byte[] moduleTypeTagBytes = BuildByteArray("M", 1);
            // A one-byte "M" tag, the same value BuildBaseRackConfig writes as 0x4D at the start
            // of its block.
            configByte.AddRange(moduleTypeTagBytes);

            //Ordering Code - 
            byte[] _orderinDataByte = BuildByteArray(selectedHeader.OrderingCode, 16);
            // The 16-byte ordering code is copied into a 17-byte field, so the last byte is always
            // zero even when the code fills all 16 bytes.
            byte[] orderingDataByte = new byte[17]; //Common library expects 17 bytes
            _orderinDataByte.CopyTo(orderingDataByte, 0);
            configByte.AddRange(orderingDataByte);

            //Description/UserName
            byte[] _userNameDataByte = BuildByteArray(selectedHeader.UserName, 32);
            // Same pattern as the ordering code: up to 32 UTF-8 bytes in a 33-byte field, leaving
            // a trailing zero.
            byte[] userNameDataByte = new byte[33]; //Common library expects 33 bytes
            _userNameDataByte.CopyTo(userNameDataByte, 0);
            configByte.AddRange(userNameDataByte);

            //Slot number
            byte[] slotNumberBytes = BuildByteArray(0, 2);
            // Slot number is always written as zero for header modules, unlike the parameter
            // addresses below, which use selectedHeader.SlotNo.
            configByte.AddRange(slotNumberBytes);

            //Header Module Type - 
            byte[] headerModuleTypeBytes = BuildByteArray(selectedHeader.ModuleType, 2);
            configByte.AddRange(headerModuleTypeBytes);

            //Module HW & FW Version - 
            int MoSwFinalReleaseNum = 0;
            int MoSwLatestReleaseNum = 0;
            int ModUpdateProtocolNum = 0;
            int SuppUpdateProtocolNum = 0;
            // VersionInfo must have four dot-separated integers; see VersionSplitter for what
            // throws otherwise.
            VersionSplitter(selectedHeader.VersionInfo, out MoSwFinalReleaseNum, out MoSwLatestReleaseNum, out ModUpdateProtocolNum, out SuppUpdateProtocolNum);
            byte[] moSwFinalReleaseBytes = BuildByteArray(MoSwFinalReleaseNum, 1);
            byte[] moSwLatestReleaseBytes = BuildByteArray(MoSwLatestReleaseNum, 1);
            byte[] moUpdateProtocolBytes = BuildByteArray(ModUpdateProtocolNum, 1);
            byte[] supUpdateProtocolBytes = BuildByteArray(SuppUpdateProtocolNum, 1);
            configByte.AddRange(supUpdateProtocolBytes); //SuppUpdateProtocolNum
            configByte.AddRange(moUpdateProtocolBytes);// ModUpdateProtocolNum
            configByte.AddRange(moSwLatestReleaseBytes);//MoSwLatestReleaseNum
            configByte.AddRange(moSwFinalReleaseBytes);//MoSwFinalReleaseNum

            //Device Driver Used - 
            byte[] deviceDriverBytes = BuildByteArray(selectedHeader.DeviceDriverUsed, 1);
            configByte.AddRange(deviceDriverBytes);


            //Device IP  address
            byte[] IXRIFENModuleIPAddessBytes = BuildByteArray(nodeId, 4);
            // nodeId is a uint, so this binds to the long overload: 8 bytes from BitConverter
            // truncated to the low 4. The caller passes 131 for the main header and 132 for a
            // redundant one.
            configByte.AddRange(IXRIFENModuleIPAddessBytes);


            //Module defined with structure
            byte[] structuredMemoryBytes = BuildByteArray(selectedHeader.ModuleDefinedWithStructure, 1);
            configByte.AddRange(structuredMemoryBytes);

            //Device Memory Info - 
            if (selectedHeader.DeviceMemoryInfo == null)
            {
                // With no memory info, the eight 4-byte offset/size fields (32 bytes) are all zero
                // so the block keeps its fixed length.
                byte[] parameterByteWordOffsetBytes = BuildByteArray(0, 4);
                configByte.AddRange(parameterByteWordOffsetBytes);
                byte[] parameterSizeBytes = BuildByteArray(0, 4);
                configByte.AddRange(parameterSizeBytes);
                byte[] statusBytesWordOffsetBytes = BuildByteArray(0, 4);
                configByte.AddRange(statusBytesWordOffsetBytes);
                byte[] statusBytesSizeBytes = BuildByteArray(0, 4);
                configByte.AddRange(statusBytesSizeBytes);
                byte[] diagnosticDataWordOffsetBytes = BuildByteArray(0, 4);
                configByte.AddRange(diagnosticDataWordOffsetBytes);
                byte[] diagnosticDataSizeBytes = BuildByteArray(0, 4);
                configByte.AddRange(diagnosticDataSizeBytes);
                byte[] calibrationDataWordOffsetBytes = BuildByteArray(0, 4);
                configByte.AddRange(calibrationDataWordOffsetBytes);
                byte[] calibrationDataSizeBytes = BuildByteArray(0, 4);
                configByte.AddRange(calibrationDataSizeBytes);
            }
            else
            {
                // Entries 2 to 5 supply offset/size pairs for the parameter, status, diagnostic
                // and calibration areas; entries 0 and 1 are not written here. Fewer than six
                // entries falls back to 32 zero bytes below rather than indexing out of range.
                if (selectedHeader.DeviceMemoryInfo.Count >= 6)
                {
                    byte[] parameterByteWordOffsetBytes = BuildByteArray(selectedHeader.DeviceMemoryInfo[2].Offset, 4);
                    configByte.AddRange(parameterByteWordOffsetBytes);
                    byte[] parameterSizeBytes = BuildByteArray(selectedHeader.DeviceMemoryInfo[2].Size, 4);
                    configByte.AddRange(parameterSizeBytes);
                    byte[] statusBytesWordOffsetBytes = BuildByteArray(selectedHeader.DeviceMemoryInfo[3].Offset, 4);
                    configByte.AddRange(statusBytesWordOffsetBytes);
                    byte[] statusBytesSizeBytes = BuildByteArray(selectedHeader.DeviceMemoryInfo[3].Size, 4);
                    configByte.AddRange(statusBytesSizeBytes);
                    byte[] diagnosticDataWordOffsetBytes = BuildByteArray(selectedHeader.DeviceMemoryInfo[4].Offset, 4);
                    configByte.AddRange(diagnosticDataWordOffsetBytes);
                    byte[] diagnosticDataSizeBytes = BuildByteArray(selectedHeader.DeviceMemoryInfo[4].Size, 4);
                    configByte.AddRange(diagnosticDataSizeBytes);
                    byte[] calibrationDataWordOffsetBytes = BuildByteArray(selectedHeader.DeviceMemoryInfo[5].Offset, 4);
                    configByte.AddRange(calibrationDataWordOffsetBytes);
                    byte[] calibrationDataSizeBytes = BuildByteArray(selectedHeader.DeviceMemoryInfo[5].Size, 4);
                    configByte.AddRange(calibrationDataSizeBytes);
                }
                else
                {
                    byte[] parameterByteWordOffsetBytes = BuildByteArray(0, 4);
                    configByte.AddRange(parameterByteWordOffsetBytes);
                    byte[] parameterSizeBytes = BuildByteArray(0, 4);
                    configByte.AddRange(parameterSizeBytes);
                    byte[] statusBytesWordOffsetBytes = BuildByteArray(0, 4);
                    configByte.AddRange(statusBytesWordOffsetBytes);
                    byte[] statusBytesSizeBytes = BuildByteArray(0, 4);
                    configByte.AddRange(statusBytesSizeBytes);
                    byte[] diagnosticDataWordOffsetBytes = BuildByteArray(0, 4);
                    configByte.AddRange(diagnosticDataWordOffsetBytes);
                    byte[] diagnosticDataSizeBytes = BuildByteArray(0, 4);
                    configByte.AddRange(diagnosticDataSizeBytes);
                    byte[] calibrationDataWordOffsetBytes = BuildByteArray(0, 4);
                    configByte.AddRange(calibrationDataWordOffsetBytes);
                    byte[] calibrationDataSizeBytes = BuildByteArray(0, 4);
                    configByte.AddRange(calibrationDataSizeBytes);
                }
            }

            //Specific data reserved - 
            byte[] specificDataReservedBytes = BuildByteArray(43690, 2);
            // Fixed two-byte reserved marker, the same constant the base rack block writes at this
            // position.
            configByte.AddRange(specificDataReservedBytes);

            //Specific Data - 
            if (selectedHeader.DeviceMemoryInfo != null)
            {
                // Writes the status-byte area as a 4-byte offset plus a 2-byte size. A null or
                // empty memory list writes six zero bytes. A non-empty list with no entry named
                // exactly "Status Bytes (SB)" writes nothing here, so the block is six bytes
                // shorter.
                if (selectedHeader.DeviceMemoryInfo.Count != 0)
                {
                    foreach (var data in selectedHeader.DeviceMemoryInfo)
                    {
                        // Only the first entry with this name is used; the break stops the scan.
                        if (data.Name == "Status Bytes (SB)")
                        {
                            byte[] startAddressBytes = BuildByteArray(data.Offset, 4);
                            configByte.AddRange(startAddressBytes);

                            // When status bytes are disabled and no GX Works project has been
                            // uploaded, the offset is kept but the size is written as zero.
                            if (selectedHeader.SBDisabled && !Constants.IsGxWorksProjectUploaded)
                            {
                                byte[] sizeBytes = BuildByteArray(data.Size - data.Size, 2);
                                configByte.AddRange(sizeBytes);
                            }
                            else
                            {
                                byte[] sizeBytes = BuildByteArray(data.Size, 2);
                                configByte.AddRange(sizeBytes);
                            }
                            break;
                        }
                    }
                }
                else
                {
                    byte[] specificDataDefaultBytes = BuildByteArray(0, 4);
                    configByte.AddRange(specificDataDefaultBytes);
                    byte[] specificDataSize = BuildByteArray(0, 2);
                    configByte.AddRange(specificDataSize);
                }
            }
            else
            {
                byte[] specificDataDefaultBytes = BuildByteArray(0, 4);
                configByte.AddRange(specificDataDefaultBytes);
                byte[] specificDataSize = BuildByteArray(0, 2);
                configByte.AddRange(specificDataSize);
            }

            //parameter address 
            if (selectedHeader.DownloadableParameters != null)
            {
                // Parameter count in two bytes, followed by one variable-length record per
                // parameter; a null list writes just a zero count.
                byte[] ParameterCountBytes = BuildByteArray(selectedHeader.DownloadableParameters.Count, 2);
                configByte.AddRange(ParameterCountBytes);

                List<byte> paramList = new List<byte>();
                // Records are written in ascending Number order, and the sorted list is assigned
                // back to the model, so the caller's list order changes after this call.
                selectedHeader.DownloadableParameters = selectedHeader.DownloadableParameters.OrderBy(o => o.Number).ToList();

                foreach (var Para in selectedHeader.DownloadableParameters)
                {
                    // Each record starts with a 4-byte address: slot number (1 byte), sub-index (1
                    // byte), then index (2 bytes). Slot and sub-index values above 255 keep only
                    // their low byte.
                    byte[] paraIndex = BuildByteArray(Para.Index, 2);
                    byte[] paraSubIndex = BuildByteArray((int)Para.SubIndex, 1);
                    byte[] slotnumberBytes = BuildByteArray(Convert.ToInt32(selectedHeader.SlotNo), 1);
                    List<byte> paraAddress = new List<byte>(4);
                    paraAddress.AddRange(slotnumberBytes);
                    paraAddress.AddRange(paraSubIndex);
                    paraAddress.AddRange(paraIndex);

                    byte[] paraNumber = BuildByteArray(Para.Number, 2);
                    byte[] accessBytes = BuildByteArray(Para.Access, 1);
                    byte[] channelDataTypeBytes = new byte[10];
                    // Enum.Parse throws ArgumentException for a type name that is not a
                    // ChannelAndParameterDataType member; the switch default throws for members
                    // without a code.
                    ChannelAndParameterDataType DataType = ((ChannelAndParameterDataType)Enum.Parse(typeof(ChannelAndParameterDataType), Para.DataType.ToUpper()));
                    // Type codes: BYTE 0, WORD 2, BOOL 3, DWORD 4, INT 5, REAL 6, STRING 7, DINT
                    // 8. The same table is used for process data channels below, so both must
                    // change together.
                    switch (DataType)
                    {
                        case ChannelAndParameterDataType.BYTE:
                            channelDataTypeBytes = BuildByteArray(0, 2); break;
                        case ChannelAndParameterDataType.WORD:
                            channelDataTypeBytes = BuildByteArray(2, 2); break;
                        case ChannelAndParameterDataType.DWORD:
                            channelDataTypeBytes = BuildByteArray(4, 2); break;
                        case ChannelAndParameterDataType.REAL:
                            channelDataTypeBytes = BuildByteArray(6, 2); break;
                        case ChannelAndParameterDataType.BOOL:
                            channelDataTypeBytes = BuildByteArray(3, 2); break;
                        case ChannelAndParameterDataType.INT:
                            channelDataTypeBytes = BuildByteArray(5, 2); break;
                        case ChannelAndParameterDataType.DINT:
                            channelDataTypeBytes = BuildByteArray(8, 2); break;
                        case ChannelAndParameterDataType.STRING:
                            channelDataTypeBytes = BuildByteArray(7, 2); break;

                        default:
                            throw (new ArgumentNullException());
                    }
                    // The declared size is always written as 4 bytes, independent of how many
                    // value bytes follow for non-string types.
                    byte[] paraNumberOfBytes = BuildByteArray(Para.Size, 4);
                    byte[] valueBytes = new byte[10];
                    // Address-like edit methods store the value as four bytes parsed from dotted
                    // text instead of by data type.
                    if (Para.EditMethod.Type.ToString() == "IpAddress" || Para.EditMethod.Type.ToString() == "SubnetMask" || Para.EditMethod.Type.ToString() == "GatewayAddress")
                    {
                        int ip1 = 0, ip2 = 0, ip3 = 0, ip4 = 0;
                        IPAddressSplitter(Para.Value, out ip1, out ip2, out ip3, out ip4);
                        byte[] ip1bytes = BuildByteArray(ip1, 1);
                        byte[] ip2bytes = BuildByteArray(ip2, 1);
                        byte[] ip3bytes = BuildByteArray(ip3, 1);
                        valueBytes = BuildByteArray(ip4, 1).Concat(ip3bytes.Concat(ip2bytes.Concat(ip1bytes))).ToArray();
                    }
                    else
                    {
                        long usrdefined = 0;
                        // A value that does not parse as a long is written as 0 rather than
                        // raising an error; REAL is the exception and parses separately below.
                        long.TryParse(Para.Value, out usrdefined);
                        switch (Para.DataType.ToUpper())
                        {
                            case "BOOL":
                                valueBytes = BuildByteArray(usrdefined, 1);
                                break;

                            // Width follows the data type: BOOL and BYTE 1 byte, WORD and INT 2,
                            // DWORD and DINT 4, each taking the low bytes of the parsed long.
                            case "BYTE":
                                valueBytes = BuildByteArray(usrdefined, 1);
                                break;

                            case "WORD":
                                valueBytes = BuildByteArray(usrdefined, 2);
                                break;

                            case "DWORD":
                                valueBytes = BuildByteArray(usrdefined, 4);
                                break;

                            case "INT":
                                valueBytes = BuildByteArray(usrdefined, 2);
                                break;

                            case "DINT":
                                valueBytes = BuildByteArray(usrdefined, 4);
                                break;

                            // STRING values are treated numerically: the parsed long padded or
                            // truncated to Para.Size bytes, so non-numeric text gives Size zero
                            // bytes.
                            case "STRING":
                                valueBytes = BuildByteArray(usrdefined, Para.Size);
                                break;

                            case "REAL":
                                // REAL is parsed with float.Parse under the current culture and
                                // written as its 4 IEEE bytes; unlike the other types, invalid
                                // text throws here.
                                valueBytes = System.BitConverter.GetBytes(float.Parse(Para.Value));
                                break;

                            default:
                                throw (new ArgumentNullException());
                        }
                    }

                    // Record layout: address (4), number (2), access (1), type code (2), size (4),
                    // then the value bytes.
                    paramList.AddRange(paraAddress);
                    paramList.AddRange(paraNumber);
                    paramList.AddRange(accessBytes);
                    paramList.AddRange(channelDataTypeBytes);
                    paramList.AddRange(paraNumberOfBytes);
                    paramList.AddRange(valueBytes);
                }

                configByte.AddRange(paramList);
            }
            else
            {
                // No parameter list: only a zero count is written, keeping the field present.
                byte[] ParameterDefaultBytes = BuildByteArray(0, 2);
                configByte.AddRange((ParameterDefaultBytes));
            }

            //Specific data size - 
            byte[] specificDataSizeBytes = BuildByteArray(Constants.SpecificDataSize, 4);
            configByte.AddRange(specificDataSizeBytes);

            //Number of process data channels
            if (selectedHeader.ProcessDataChannels != null && !Constants.IsGxWorksProjectUploaded)
            {
                byte[] numberOfProcessDataChannelsBytes = BuildByteArray(selectedHeader.ProcessDataChannels.Count, 2);
                configByte.AddRange(numberOfProcessDataChannelsBytes);
            }
            else
            {
                byte[] numberOfProcessDataChannelsBytes = BuildByteArray(0, 2);
                configByte.AddRange(numberOfProcessDataChannelsBytes);
            }

            //Number Of modules on the base rack configured

            byte[] numberOfModulesBytes = BuildByteArray(ioModuleCount, 2);
            configByte.AddRange(numberOfModulesBytes);
                     

            //Process Channels data - 
            if (selectedHeader.ProcessDataChannels != null && !Constants.IsGxWorksProjectUploaded)
            {
                List<byte> ChannelList = new List<byte>();
                int id = 0;
                foreach (var channelData in selectedHeader.ProcessDataChannels)
                {
                    // The running index starts at 1 and follows list order, independent of
                    // channelData.Id.
                    id = id + 1;
                    byte[] channelTypeTagBytes = BuildByteArray("C", 1);
                    byte[] channelBytes = BuildByteArray(channelData.Id, 4);
                    byte[] channelId = BuildByteArray(id, 2);
                    byte[] channelDirectionBytes = BuildByteArray(channelData.Direction, 4);
                    byte[] channelDataTypeBytes = new byte[10];
                    ChannelAndParameterDataType DataType = ((ChannelAndParameterDataType)Enum.Parse(typeof(ChannelAndParameterDataType), channelData.DataType.ToUpper()));
                    switch (DataType)
                    {
                        case ChannelAndParameterDataType.BYTE:
                            channelDataTypeBytes = BuildByteArray(0, 2); break;
                        case ChannelAndParameterDataType.WORD:
                            channelDataTypeBytes = BuildByteArray(2, 2); break;
                        case ChannelAndParameterDataType.DWORD:
                            channelDataTypeBytes = BuildByteArray(4, 2); break;
                        case ChannelAndParameterDataType.REAL:
                            channelDataTypeBytes = BuildByteArray(6, 2); break;
                        case ChannelAndParameterDataType.BOOL:
                            channelDataTypeBytes = BuildByteArray(3, 2); break;
                        case ChannelAndParameterDataType.INT:
                            channelDataTypeBytes = BuildByteArray(5, 2); break;
                        case ChannelAndParameterDataType.STRING:
                            channelDataTypeBytes = BuildByteArray(7, 2); break;
                        case ChannelAndParameterDataType.DINT:
                            channelDataTypeBytes = BuildByteArray(8, 2); break;
                        default:
                            throw (new ArgumentNullException());
                    }
                    byte[] channelBitOffsetBytes = BuildByteArray(channelData.ChannelBitOffset, 4);
                    byte[] channelWordOffsetBytes = BuildByteArray(channelData.ChannelWordOffset, 4);
                    byte[] channelBitOrderBytes = BuildByteArray(0, 2);
                    ChannelList.AddRange(channelTypeTagBytes);
                    ChannelList.AddRange(channelBytes);
                    ChannelList.AddRange(channelId);
                    ChannelList.AddRange(channelDirectionBytes);
                    ChannelList.AddRange(channelDataTypeBytes);
                    ChannelList.AddRange(channelBitOffsetBytes);
                    ChannelList.AddRange(channelWordOffsetBytes);
                    ChannelList.AddRange(channelBitOrderBytes);
                }
                configByte.AddRange(ChannelList);
            }

            return configByte;

        }

        /// <summary>
        /// Power supply blocks use the shared module compiler; callers pass 129 for the main and
        /// 130 for the redundant supply.
        /// </summary>
        private static List<byte> BuildPowerSupplyConfig(IOModuleModel mainPSModule, uint nodeId)
        {
            return DataControlLogic.Compiler.BuildModuleConfiguration(mainPSModule, nodeId);
        }

        /// <summary>
        /// Writes the base rack block in the same field order as BuildHeaderConfig, with fixed zero
        /// values for the fields a rack does not have. The last field holds the rack's slot count
        /// where a header holds its module count.
        /// </summary>
        private static List<byte> BuildBaseRackConfig(BaseRackModel baseRackModule)
        {
            // The list is seeded with the one-byte tag, the same value the header block writes
            // from "M".
            List<byte> baseRackConfigByte = new List<byte> { 0x4D };

            //Ordering Code
            byte[] _orderingData = BuildByteArray(baseRackModule.OrderingCode, 16);
            byte[] orderingData = new byte[17]; //Common library expects 17 bytes
            _orderingData.CopyTo(orderingData, 0);
            baseRackConfigByte.AddRange(orderingData);

            //Description/UserName
            byte[] _userNameData = BuildByteArray(baseRackModule.UserName, 32);
            byte[] userName = new byte[33]; //Common library expects 33 bytes
            _userNameData.CopyTo(userName, 0);
            baseRackConfigByte.AddRange(userName);

            //BaseRack Position
            byte[] baseRackPositionBytes = BuildByteArray(baseRackModule.Position, 2);
            baseRackConfigByte.AddRange(baseRackPositionBytes);

            //Base Rack Module Type
            byte[] baseRackModuleTypeBytes = BuildByteArray(baseRackModule.ModuleType, 2);
            baseRackConfigByte.AddRange(baseRackModuleTypeBytes);

            //Module HW & FW Version
            int MoSwFinalReleaseNum = 0;
            int MoSwLatestReleaseNum = 0;
            int ModUpdateProtocolNum = 0;
            int SuppUpdateProtocolNum = 0;
            VersionSplitter(baseRackModule.VersionInfo, out MoSwFinalReleaseNum, out MoSwLatestReleaseNum, out ModUpdateProtocolNum, out SuppUpdateProtocolNum);
            byte[] moSwFinalReleaseBytes = BuildByteArray(MoSwFinalReleaseNum, 1);
            byte[] moSwLatestReleaseBytes = BuildByteArray(MoSwLatestReleaseNum, 1);
            byte[] moUpdateProtocolBytes = BuildByteArray(ModUpdateProtocolNum, 1);
            byte[] supUpdateProtocolBytes = BuildByteArray(SuppUpdateProtocolNum, 1);
            baseRackConfigByte.AddRange(supUpdateProtocolBytes); //SuppUpdateProtocolNum
            baseRackConfigByte.AddRange(moUpdateProtocolBytes);// ModUpdateProtocolNum
            baseRackConfigByte.AddRange(moSwLatestReleaseBytes);//MoSwLatestReleaseNum
            baseRackConfigByte.AddRange(moSwFinalReleaseBytes);//MoSwFinalReleaseNum

            //Device Driver Used
            byte[] deviceDriverBytes = BuildByteArray(baseRackModule.DeviceDriverUsed, 1);
            baseRackConfigByte.AddRange(deviceDriverBytes);

            //Device IP  address
            byte[] IXRIFENModuleIPAddessBytes = BuildByteArray(0x0080, 4);
            baseRackConfigByte.AddRange(IXRIFENModuleIPAddessBytes);


            //Module defined with structure
            byte[] structuredMemoryBytes = BuildByteArray(0, 1);
            baseRackConfigByte.AddRange(structuredMemoryBytes);

            //Device Memory Info
            byte[] devMemInfoPara = BuildByteArray(0, 32);
            baseRackConfigByte.AddRange(devMemInfoPara);

            //Specific data reserved
            byte[] specificDataReservedBytes = BuildByteArray(43690, 2);
            // Six zero bytes for the status-byte area's offset (4) and size (2), as a header
            // without memory info writes.
            baseRackConfigByte.AddRange(specificDataReservedBytes);

            //Specific Data
            byte[] specificDataDefaultBytes = BuildByteArray(0, 4);
            baseRackConfigByte.AddRange(specificDataDefaultBytes);
            byte[] specificDataSize = BuildByteArray(0, 2);
            baseRackConfigByte.AddRange(specificDataSize);
            //the total number of parameter 
            byte[] ParameterDataDefaultBytes = BuildByteArray(0, 2);
            baseRackConfigByte.AddRange(ParameterDataDefaultBytes);
            //Specific data size
            byte[] ParameterDefaultBytes = BuildByteArray(0, 4);
            baseRackConfigByte.AddRange((ParameterDefaultBytes));
            //Channel count
            byte[] channelCountBytes = BuildByteArray(0, 2);
            baseRackConfigByte.AddRange(channelCountBytes);

            //Number of slots
            byte[] numberOfModulesBytes = BuildByteArray(baseRackModule.BaseRack.NumberOfSlots, 2);
            baseRackConfigByte.AddRange(numberOfModulesBytes);

            return baseRackConfigByte;

        }

        /// <summary>
        /// Encodes text as UTF-8 and fits it to an exact width: shorter text is padded with zero
        /// bytes, longer text keeps its first noOfBytesAllowed bytes. E.g. "M" with width 3 gives
        /// the letter's byte plus two zeros. A null string throws from Encoding.GetBytes.
        /// </summary>
        private static byte[] BuildByteArray(string fieldName, int noOfBytesAllowed)
        {
            try
            {
                byte[] _fieldValue = Encoding.UTF8.GetBytes(fieldName);
                int _actualByteLength = _fieldValue.Length;
                if (_actualByteLength == noOfBytesAllowed)
                {
                    return _fieldValue;
                }
                else if (_actualByteLength < noOfBytesAllowed)
                {
                    //Append 0 to array
                    byte[] _newByte = new byte[noOfBytesAllowed];
                    _fieldValue.CopyTo(_newByte, 0);
                    return _newByte;
                }
                else
                {
                    //Take first noOfBytesAllowed elements only and discard rest.
                    byte[] _newByte = new byte[noOfBytesAllowed];
                    // Truncation counts bytes, not characters, so a multi-byte UTF-8 character can
                    // be cut part-way through.
                    Array.Copy(_fieldValue, _newByte, noOfBytesAllowed);
                    return _newByte;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private static byte[] BuildByteArray(string[] fieldName, int noOfBytesAllowed)
        {
            try
            {
                byte[] _fieldValue = new byte[noOfBytesAllowed];
                Array.Copy(fieldName, 0, _fieldValue, 0, fieldName.Length);
                return _fieldValue;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Converts an int to its 4 BitConverter bytes, then pads with zeros or keeps the lowest
        /// bytes. E.g. 300 with width 1 keeps only the low byte, 44, on a little-endian machine;
        /// width 8 gives the four bytes plus four zeros.
        /// </summary>
        private static byte[] BuildByteArray(int fieldName, int noOfBytesAllowed)
        {
            try
            {
                byte[] _fieldValue = BitConverter.GetBytes(fieldName);
                int _actualByteLength = _fieldValue.Length;
                if (_actualByteLength == noOfBytesAllowed)
                {
                    return _fieldValue;
                }
                else if (_actualByteLength < noOfBytesAllowed)
                {
                    //Append 0 to array
                    byte[] _newByte = new byte[noOfBytesAllowed];
                    _fieldValue.CopyTo(_newByte, 0);
                    return _newByte;
                }
                else
                {
                    //Take first noOfBytesAllowed elements only and discard rest.
                    byte[] _newByte = new byte[noOfBytesAllowed];
                    Array.Copy(_fieldValue, _newByte, noOfBytesAllowed);
                    return _newByte;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same fitting as the int overload but from 8 bytes; used for long and uint arguments such
        /// as node ids and parsed parameter values.
        /// </summary>
        private static byte[] BuildByteArray(long fieldName, int noOfBytesAllowed)
        {
            try
            {
                byte[] _fieldValue = BitConverter.GetBytes(fieldName);
                int _actualByteLength = _fieldValue.Length;
                if (_actualByteLength == noOfBytesAllowed)
                {
                    return _fieldValue;
                }
                else if (_actualByteLength < noOfBytesAllowed)
                {
                    //Append 0 to array
                    byte[] _newByte = new byte[noOfBytesAllowed];
                    _fieldValue.CopyTo(_newByte, 0);
                    return _newByte;
                }
                else
                {
                    //Take first noOfBytesAllowed elements only and discard rest.
                    byte[] _newByte = new byte[noOfBytesAllowed];
                    Array.Copy(_fieldValue, _newByte, noOfBytesAllowed);
                    return _newByte;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Splits "a.b.c.d" into four integers in text order. Fewer than four parts throws
        /// IndexOutOfRangeException, a non-numeric part throws FormatException, and parts beyond
        /// the fourth are ignored.
        /// </summary>
        private static void VersionSplitter(string versionInfo, out int a, out int b, out int c, out int d)
        {
            string[] values = versionInfo.Split('.');
            a = Convert.ToInt32(values[0]);
            b = Convert.ToInt32(values[1]);
            c = Convert.ToInt32(values[2]);
            d = Convert.ToInt32(values[3]);
        }

        /// <summary>
        /// Splits dotted text into four integers, treating an empty part as 0: "10..0.1" gives 10,
        /// 0, 0, 1. Fewer than four parts throws IndexOutOfRangeException, and non-numeric parts
        /// throw FormatException.
        /// </summary>
        private static void IPAddressSplitter(string ipAddress, out int a, out int b, out int c, out int d)
        {
            a = 0;
            b = 0;
            c = 0;
            d = 0;
            string[] values = ipAddress.Split('.');
            if (values[0] != "")
                a = Convert.ToInt32(values[0]);
            if (values[1] != "")
                b = Convert.ToInt32(values[1]);
            if (values[2] != "")
                c = Convert.ToInt32(values[2]);
            if (values[3] != "")
                d = Convert.ToInt32(values[3]);
        }
    }
}
