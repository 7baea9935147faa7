/*
 * Turns the local address text of each process-data channel and channel bit into a field bus
 * address string. When master mapping is on, it also builds a master address string.
 * BuildAddressMap stores the header and walks the header's own channels, then the channels of its
 * IO modules, converting each channel before its bits. Each local address is classified by regex
 * and split into complete, major and minor numbers. Its memory type and data type then give a
 * relationship number, which picks subsets from the header; the subsets' text and arithmetic
 * results are concatenated. The master address is built after the field bus address, because the
 * master settings entry is found by searching that string.
 */
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.Infrastructure;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Operation = IXRIFEN.MIO.DataControl.Models.Operation;

namespace IXRIFEN.MIO.DataControl
{
    /// <summary>
    /// Every mapping method reads chosenHeader, so BuildAddressMap, which sets it, has to run
    /// before the public Apply and Execute methods are used on their own.
    /// </summary>
    public class AddressMappingRuleEngine
    {
        /// <summary>
        /// Header whose relationship lists, parameter list and memory sizes drive every mapping; it
        /// is replaced on each BuildAddressMap call.
        /// </summary>
        private HeaderModel chosenHeader;

        public AddressMappingRuleEngine()
        {
        }

        /// <summary>
        /// Maps the header's channels first, then the module channels, and for each channel its own
        /// address before its bits. masterPLCMappingSettings and IsMasterMappingEnabled go
        /// unchanged to every conversion. The header's ProcessDataChannels list is walked without a
        /// null test, while modules whose ProcessDataChannels is null are skipped.
        /// </summary>
        public void BuildAddressMap(HeaderModel chosenHeader, List<MasterPLCMappingSettings> masterPLCMappingSettings = null, bool IsMasterMappingEnabled = false)
        {
            try
            {
                // Stored before any conversion because the methods below take relationship lists,
                // parameters and sizes from this field, not from a parameter.
                this.chosenHeader = chosenHeader;

                //CHECK FOR PROCESS DATA CHANNELS - CHECK IF IO MODULE CONTAINS ANY PROCESS DATA CHANNELS
                foreach (ChannelModel channel in chosenHeader.ProcessDataChannels)
                {
                    this.ConvertLocalAddressToFieldBusAddress(channel, masterPLCMappingSettings, IsMasterMappingEnabled);

                    // Bits get their relationship number from their ParentChannel's type and data
                    // type, not from their own fields.
                    if (channel.ChannelBits != null)
                    {
                        foreach (ChannelBitModel cb in channel.ChannelBits)
                        {
                            this.ConvertLocalAddressToFieldBusAddress(cb, masterPLCMappingSettings, IsMasterMappingEnabled);
                        }
                    }
                }

                // Only one module collection is walked: BaseRack's when header assembly is
                // required, otherwise the header's own.
                if (chosenHeader.RequiresHeaderAssembly)
                {
                    foreach (IOModuleModel ioModule in chosenHeader.BaseRack.IOModuleCollection)
                    {
                        if (ioModule.ProcessDataChannels != null)
                        {
                            //BIND CHANNELS
                            foreach (ChannelModel channel in ioModule.ProcessDataChannels)
                            {
                                this.ConvertLocalAddressToFieldBusAddress(channel, masterPLCMappingSettings, IsMasterMappingEnabled);

                                if (channel.ChannelBits != null)
                                {
                                    foreach (ChannelBitModel cb in channel.ChannelBits)
                                    {
                                        this.ConvertLocalAddressToFieldBusAddress(cb, masterPLCMappingSettings, IsMasterMappingEnabled);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    foreach (IOModuleModel ioModule in chosenHeader.IOModuleCollection)
                    {
                        if (ioModule.ProcessDataChannels != null)
                        {
                            //BIND CHANNELS
                            foreach (ChannelModel channel in ioModule.ProcessDataChannels)
                            {
                                this.ConvertLocalAddressToFieldBusAddress(channel, masterPLCMappingSettings, IsMasterMappingEnabled);

                                if (channel.ChannelBits != null)
                                {
                                    foreach (ChannelBitModel cb in channel.ChannelBits)
                                    {
                                        this.ConvertLocalAddressToFieldBusAddress(cb, masterPLCMappingSettings, IsMasterMappingEnabled);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Rethrowing with a bare throw keeps the original stack trace; nothing is handled
                // here, so any parse or lookup failure reaches the caller.
                throw;
            }
        }

        /// <summary>
        /// Resets both address strings and then parses LocalAddressDisplay. When the text matches
        /// none of the five formats, both strings stay empty, no relationship runs, and
        /// CompleteAddress, MajorAddress and MinorAddress keep whatever values they had before.
        /// </summary>
        private void ConvertLocalAddressToFieldBusAddress(ChannelModel processDataChannel, List<MasterPLCMappingSettings> masterPLCMappingSettings = null, bool IsMasterMappingEnabled = false)
        {
            //REFRESH
            processDataChannel.FieldBusAddress = string.Empty;
            processDataChannel.MasterAddress = string.Empty;
            double? completeAddress;
            int? majorAddress, minorAddress;

            // Type 0 covers null or empty text as well as text that fits no pattern.
            int type = this.IdentifyTypeOfLocalAddress(processDataChannel.LocalAddressDisplay);

            if (type != 0)
            {
                this.ExtractAddresses(processDataChannel.LocalAddressDisplay, type, out completeAddress, out majorAddress, out minorAddress);

                // This comparison is exact and case-sensitive against the enum name, unlike
                // IdentifyMappingRelationship, which upper-cases DataType first. For a STRING
                // channel the complete address becomes SizeoftheChannel, so a COMPLETE operand in
                // its relationship yields the channel size and not the parsed address.
                if (processDataChannel.DataType == DataType.STRING.ToString())
                {
                    processDataChannel.CompleteAddress = processDataChannel.SizeoftheChannel;
                }
                else
                {
                    processDataChannel.CompleteAddress = completeAddress;
                }

                // Major and minor are stored as parsed; for a type-2 address such as "IW 12" both
                // become null.
                processDataChannel.MajorAddress = majorAddress;
                processDataChannel.MinorAddress = minorAddress;

                // Has to follow the assignments above, because the operations read
                // CompleteAddress, MajorAddress and MinorAddress back from the channel.
                this.ApplyMappingRelationship(processDataChannel, masterPLCMappingSettings, IsMasterMappingEnabled);
            }
        }

        /// <summary>
        /// Same steps as the channel overload, except there is no STRING substitution:
        /// CompleteAddress always takes the parsed value.
        /// </summary>
        private void ConvertLocalAddressToFieldBusAddress(ChannelBitModel channelBit, List<MasterPLCMappingSettings> masterPLCMappingSettings = null, bool IsMasterMappingEnabled = false)
        {
            //REFRESH
            channelBit.FieldBusAddress = string.Empty;
            channelBit.MasterAddress = string.Empty;
            double? completeAddress;
            int? majorAddress, minorAddress;

            int type = this.IdentifyTypeOfLocalAddress(channelBit.LocalAddressDisplay);

            if (type != 0)
            {
                this.ExtractAddresses(channelBit.LocalAddressDisplay, type, out completeAddress, out majorAddress, out minorAddress);

                channelBit.CompleteAddress = completeAddress;
                channelBit.MajorAddress = majorAddress;
                channelBit.MinorAddress = minorAddress;

                this.ApplyMappingRelationship(channelBit, masterPLCMappingSettings, IsMasterMappingEnabled);
            }
        }

        /// <summary>
        /// Returns 1 to 5 for the first pattern whose first match covers the whole string, and 0
        /// otherwise. Because a partial match is rejected, extra text or leading and trailing
        /// spaces give 0. Letters match in any case.
        /// </summary>
        private int IdentifyTypeOfLocalAddress(string localAddress)
        {
            if (!string.IsNullOrEmpty(localAddress))
            {
                // Example: "I 12.3" is type 1. The fraction is limited to three digits, so "I
                // 12.1234" only matches in part and ends as 0.
                Match firstCase = Regex.Match(localAddress, @"[A-Z]+ [0-9]+\.[0-9]{1,3}", RegexOptions.IgnoreCase); //readmode and readbit
                // Example: "IW 12" is type 2.
                Match secondCase = Regex.Match(localAddress, @"[A-Z]+ [0-9]+", RegexOptions.IgnoreCase); //readmode and readword writemode and writeword
                // Example: "IW 4 (Byte 1)" is type 3. The second pattern matches only "IW 4",
                // which is shorter than the text, so this pattern decides. The byte digit here may
                // only be 0 or 1.
                Match thirdCase = Regex.Match(localAddress, @"[A-Z]+ [0-9]+ \(Byte [0-1]\)", RegexOptions.IgnoreCase); //readmode and readdoubleword
                // Example: "IB 0 - IB 3" is type 4.
                Match fourthCase = Regex.Match(localAddress, @"[A-Z]+ [0-9]+ - [A-Z]+ [0-9]+", RegexOptions.IgnoreCase); //base read mode
                // Example: "IW 4 (Byte 1).3" is type 5. The third pattern matches only up to the
                // parenthesis, and the byte digit here may be 0 to 9.
                Match fifthCase = Regex.Match(localAddress, @"[A-Z]+ [0-9]+ \(Byte [0-9]\)\.[0-9]", RegexOptions.IgnoreCase); //readmode TIA latest DEVICE TAGS

                // Comparing the match with the whole string keeps the five checks from
                // overlapping, since at most one pattern can span a given text completely.
                if ((firstCase.Success) && (firstCase.Value == localAddress))
                {
                    return 1;
                }
                else if ((secondCase.Success) && (secondCase.Value == localAddress))
                {
                    return 2;
                }
                else if ((thirdCase.Success) && (thirdCase.Value == localAddress))
                {
                    return 3;
                }
                else if ((fourthCase.Success) && (fourthCase.Value == localAddress))
                {
                    return 4;
                }
                else if ((fifthCase.Success) && (fifthCase.Value == localAddress))
                {
                    return 5;
                }
                else
                {
                    return 0;
                }
            }

            return 0;
        }

        /// <summary>
        /// Splits the text at positions fixed by each pattern, so type must come from
        /// IdentifyTypeOfLocalAddress for the same string; a mismatched type can index past an
        /// array or fail to parse. Only case 1 parses a fraction, and only it passes the invariant
        /// culture. The other cases convert whole numbers.
        /// </summary>
        private void ExtractAddresses(string localAddress, int type, out double? complete, out int? major, out int? minor)
        {
            localAddress.Trim();

            switch (type)
            {
                // Example "I 12.3": complete 12.3, major 12, minor 3. Major and minor are parsed
                // from the digit strings, so "I 12.10" gives minor 10 while complete is 12.1.
                case 1:
                    string[] firstArray = localAddress.Split(' ');

                    complete = Convert.ToDouble(firstArray[1], CultureInfo.InvariantCulture);

                    string[] secondArray = firstArray[1].Split('.');

                    major = Convert.ToInt32(secondArray[0]);
                    minor = Convert.ToInt32(secondArray[1]);
                    break;
                // Example "IW 12": complete 12, and major and minor stay null, so any operation
                // that uses them yields null.
                case 2:
                    string[] fourthArray = localAddress.Split(' ');
                    complete = Convert.ToDouble(fourthArray[1]);
                    major = null;
                    minor = null;
                    break;
                // Example "IW 4 (Byte 1)" splits into IW, 4, (Byte and 1). Major is 4, minor is 1
                // once the closing parenthesis is removed, and complete is null.
                case 3:
                    string[] fifthArray = localAddress.Split(' ');

                    complete = null;
                    major = Convert.ToInt32(fifthArray[1]);
                    minor = Convert.ToInt32(fifthArray[3].Replace(")", string.Empty));
                    break;
                // Example "IB 0 - IB 3" splits into five parts. Major is the first number 0, minor
                // the second number 3, and complete is null.
                case 4:
                    string[] sixthArray = localAddress.Split(' ');

                    complete = null;
                    major = Convert.ToInt32(sixthArray[1]);
                    minor = Convert.ToInt32(sixthArray[4]);
                    break;
                // Example "IW 4 (Byte 1).3": complete is 4 from the second part. The fourth part
                // "1).3" cut at ")" gives major 1, and splitting the whole text at "." gives minor
                // 3.
                case 5:
                    string[] eigthArray = localAddress.Split(' ');
                    complete = Convert.ToDouble(eigthArray[1]);
                    string[] ninthArray = eigthArray[3].Split(')');
                    major = Convert.ToInt32(ninthArray[0]);

                    string[] tenthArray = localAddress.Split('.');
                    minor = Convert.ToInt32(tenthArray[1]);
                    break;
                // Only reached for type 0 or an unknown type; all three outputs are null.
                default:
                    complete = null;
                    major = null;
                    minor = null;
                    break;
            }
        }

        /// <summary>
        /// Appends to FieldBusAddress and MasterAddress rather than replacing them. Called
        /// directly, it adds to whatever those strings already hold; the conversion methods clear
        /// them before calling it.
        /// </summary>
        public void ApplyMappingRelationship(ChannelModel channel, List<MasterPLCMappingSettings> masterPLCMappingSettings = null, bool IsMasterMappingEnabled = false)
        {
            int mappingNumber = this.IdentifyMappingRelationship(channel);
            this.ExecuteMappingRelationship(channel, mappingNumber, masterPLCMappingSettings, IsMasterMappingEnabled);
        }

        /// <summary>
        /// Same as the channel overload, with the number taken from the parent channel's type and
        /// data type.
        /// </summary>
        public void ApplyMappingRelationship(ChannelBitModel channel, List<MasterPLCMappingSettings> masterPLCMappingSettings = null, bool IsMasterMappingEnabled = false)
        {
            int mappingNumber = this.IdentifyMappingRelationship(channel);
            this.ExecuteMappingRelationship(channel, mappingNumber, masterPLCMappingSettings, IsMasterMappingEnabled);
        }

        /// <summary>
        /// Maps the upper-cased Type and DataType to a number that is looked up in the header's
        /// MappingRelationshipList. The first matching pair wins, and any unlisted pair returns 0.
        /// Several pairs share a number: INT16 and UINT16 records give 8, and INT32, UINT32 and
        /// REAL records give 9. FLAG uses 13 and 14 for the same groups. A null Type or DataType
        /// throws.
        /// </summary>
        public int IdentifyMappingRelationship(ChannelModel channel)
        {
            if (channel.Type.ToUpper() == AddressMappingMemoryType.INPUT.ToString())
            {
                if (channel.DataType.ToUpper() == DataType.BOOL.ToString())
                {
                    return 1;
                }
            }

            if (channel.Type.ToUpper() == AddressMappingMemoryType.INPUT.ToString())
            {
                if (channel.DataType.ToUpper() == DataType.BYTE.ToString())
                {
                    return 2;
                }
            }

            if (channel.Type.ToUpper() == AddressMappingMemoryType.OUTPUT.ToString())
            {
                if (channel.DataType.ToUpper() == DataType.BOOL.ToString())
                {
                    return 3;
                }
            }

            if (channel.Type.ToUpper() == AddressMappingMemoryType.OUTPUT.ToString())
            {
                if (channel.DataType.ToUpper() == DataType.BYTE.ToString())
                {
                    return 4;
                }
            }

            // DATARECORD BOOL gives 5 and DATARECORD BYTE gives 7. Channels never return 6 or 11;
            // those numbers only come from the bit overload.
            if (channel.Type.ToUpper() == AddressMappingMemoryType.DATARECORD.ToString())
            {
                if (channel.DataType.ToUpper() == DataType.BOOL.ToString())
                {
                    return 5;
                }
            }

            if (channel.Type.ToUpper() == AddressMappingMemoryType.DATARECORD.ToString())
            {
                if (channel.DataType.ToUpper() == DataType.BYTE.ToString())
                {
                    return 7;
                }
            }

            // STRING records share 19 with BYTEARRAY records further down, and the FLAG
            // counterparts share 20, so both kinds run the same subsets.
            if (channel.Type.ToUpper() == AddressMappingMemoryType.DATARECORD.ToString())
            {
                if (channel.DataType.ToUpper() == DataType.STRING.ToString())
                {
                    return 19;
                }
            }

            if (channel.Type.ToUpper() == AddressMappingMemoryType.DATARECORD.ToString())
            {
                if (channel.DataType.ToUpper() == DataType.INT16.ToString())
                {
                    return 8;
                }
            }

            if (channel.Type.ToUpper() == AddressMappingMemoryType.DATARECORD.ToString())
            {
                if (channel.DataType.ToUpper() == DataType.UINT16.ToString())
                {
                    return 8;
                }
            }

            if (channel.Type.ToUpper() == AddressMappingMemoryType.DATARECORD.ToString())
            {
                if (channel.DataType.ToUpper() == DataType.INT32.ToString())
                {
                    return 9;
                }
            }

            if (channel.Type.ToUpper() == AddressMappingMemoryType.DATARECORD.ToString())
            {
                if (channel.DataType.ToUpper() == DataType.UINT32.ToString())
                {
                    return 9;
                }
            }

            if (channel.Type.ToUpper() == AddressMappingMemoryType.DATARECORD.ToString())
            {
                if (channel.DataType.ToUpper() == DataType.REAL.ToString())
                {
                    return 9;
                }
            }

            // FLAG pairs use 10, 12, 13, 14 and 20, parallel to the DATARECORD pairs above.
            if (channel.Type.ToUpper() == AddressMappingMemoryType.FLAG.ToString())
            {
                if (channel.DataType.ToUpper() == DataType.BOOL.ToString())
                {
                    return 10;
                }
            }

            if (channel.Type.ToUpper() == AddressMappingMemoryType.FLAG.ToString())
            {
                if (channel.DataType.ToUpper() == DataType.BYTE.ToString())
                {
                    return 12;
                }
            }

            if (channel.Type.ToUpper() == AddressMappingMemoryType.FLAG.ToString())
            {
                if (channel.DataType.ToUpper() == DataType.STRING.ToString())
                {
                    return 20;
                }
            }

            if (channel.Type.ToUpper() == AddressMappingMemoryType.FLAG.ToString())
            {
                if (channel.DataType.ToUpper() == DataType.INT16.ToString())
                {
                    return 13;
                }
            }

            if (channel.Type.ToUpper() == AddressMappingMemoryType.FLAG.ToString())
            {
                if (channel.DataType.ToUpper() == DataType.UINT16.ToString())
                {
                    return 13;
                }
            }

            if (channel.Type.ToUpper() == AddressMappingMemoryType.FLAG.ToString())
            {
                if (channel.DataType.ToUpper() == DataType.INT32.ToString())
                {
                    return 14;
                }
            }

            if (channel.Type.ToUpper() == AddressMappingMemoryType.FLAG.ToString())
            {
                if (channel.DataType.ToUpper() == DataType.UINT32.ToString())
                {
                    return 14;
                }
            }

            if (channel.Type.ToUpper() == AddressMappingMemoryType.FLAG.ToString())
            {
                if (channel.DataType.ToUpper() == DataType.REAL.ToString())
                {
                    return 14;
                }
            }

            // TEMP covers only BOOL, BYTE, INT16 and INT32; any other TEMP data type falls through
            // to 0.
            if (channel.Type.ToUpper() == AddressMappingMemoryType.TEMP.ToString())
            {
                if (channel.DataType.ToUpper() == DataType.BOOL.ToString())
                {
                    return 15;
                }
            }

            if (channel.Type.ToUpper() == AddressMappingMemoryType.TEMP.ToString())
            {
                if (channel.DataType.ToUpper() == DataType.BYTE.ToString())
                {
                    return 16;
                }
            }

            if (channel.Type.ToUpper() == AddressMappingMemoryType.TEMP.ToString())
            {
                if (channel.DataType.ToUpper() == DataType.INT16.ToString())
                {
                    return 17;
                }
            }

            if (channel.Type.ToUpper() == AddressMappingMemoryType.TEMP.ToString())
            {
                if (channel.DataType.ToUpper() == DataType.INT32.ToString())
                {
                    return 18;
                }
            }

            // Checked after every other pair, but no earlier pair names BYTEARRAY, so the position
            // does not change the result.
            if (channel.Type.ToUpper() == AddressMappingMemoryType.DATARECORD.ToString())
            {
                if (channel.DataType.ToUpper() == DataType.BYTEARRAY.ToString())
                {
                    return 19;
                }
            }

            if (channel.Type.ToUpper() == AddressMappingMemoryType.FLAG.ToString())
            {
                if (channel.DataType.ToUpper() == DataType.BYTEARRAY.ToString())
                {
                    return 20;
                }
            }

            // 0 is looked up like any other number; if the header has no relationship 0, the field
            // bus address stays empty.
            return 0;
        }

        /// <summary>
        /// Uses only the parent channel's Type and DataType, so every bit of one channel gets the
        /// same number. These numbers index the same relationship list as channel numbers. For
        /// example, a bit of an INPUT BYTE channel gets 1, the same relationship as an INPUT BOOL
        /// channel. A bit of a DATARECORD BYTE channel gets 6, while the channel itself gets 7.
        /// </summary>
        public int IdentifyMappingRelationship(ChannelBitModel channel)
        {
            if (channel.ParentChannel.Type.ToUpper() == AddressMappingMemoryType.INPUT.ToString())
            {
                if (channel.ParentChannel.DataType.ToUpper() == DataType.BYTE.ToString())
                {
                    return 1;
                }
            }

            // Any OUTPUT parent gives 3 whatever its data type. INPUT parents with a data type
            // other than BYTE fall through to 0.
            if (channel.ParentChannel.Type.ToUpper() == AddressMappingMemoryType.OUTPUT.ToString())
            {
                return 3;
            }

            if (channel.ParentChannel.Type.ToUpper() == AddressMappingMemoryType.DATARECORD.ToString())
            {
                if (channel.ParentChannel.DataType.ToUpper() == DataType.INT16.ToString())
                {
                    return 5;
                }
            }

            if (channel.ParentChannel.Type.ToUpper() == AddressMappingMemoryType.DATARECORD.ToString())
            {
                if (channel.ParentChannel.DataType.ToUpper() == DataType.BYTE.ToString())
                {
                    return 6;
                }
            }

            if (channel.ParentChannel.Type.ToUpper() == AddressMappingMemoryType.DATARECORD.ToString())
            {
                if (channel.ParentChannel.DataType.ToUpper() == DataType.STRING.ToString())
                {
                    return 7;
                }
            }

            if (channel.ParentChannel.Type.ToUpper() == AddressMappingMemoryType.FLAG.ToString())
            {
                if (channel.ParentChannel.DataType.ToUpper() == DataType.INT16.ToString())
                {
                    return 10;
                }
            }

            if (channel.ParentChannel.Type.ToUpper() == AddressMappingMemoryType.FLAG.ToString())
            {
                if (channel.ParentChannel.DataType.ToUpper() == DataType.BYTE.ToString())
                {
                    return 11;
                }
            }

            if (channel.ParentChannel.Type.ToUpper() == AddressMappingMemoryType.FLAG.ToString())
            {
                if (channel.ParentChannel.DataType.ToUpper() == DataType.STRING.ToString())
                {
                    return 12;
                }
            }

            // Any TEMP parent gives 15 whatever its data type.
            if (channel.ParentChannel.Type.ToUpper() == AddressMappingMemoryType.TEMP.ToString())
            {
                return 15;
            }

            if (channel.ParentChannel.Type.ToUpper() == AddressMappingMemoryType.DATARECORD.ToString())
            {
                if (channel.ParentChannel.DataType.ToUpper() == DataType.BYTEARRAY.ToString())
                {
                    return 8;
                }
            }

            if (channel.ParentChannel.Type.ToUpper() == AddressMappingMemoryType.FLAG.ToString())
            {
                if (channel.ParentChannel.DataType.ToUpper() == DataType.BYTEARRAY.ToString())
                {
                    return 13;
                }
            }

            // Also reached for INPUT parents that are not BYTE and for record or flag data types
            // not listed above.
            return 0;
        }

        /// <summary>
        /// Builds FieldBusAddress from the relationship with this number. Then, if the header
        /// supports master mapping and the flag is on, it builds MasterAddress from the master
        /// relationship for the selected make. SingleOrDefault throws InvalidOperationException if
        /// two relationships share the number; a number that is not found adds nothing.
        /// </summary>
        public void ExecuteMappingRelationship(ChannelModel channel, int number, List<MasterPLCMappingSettings> masterPLCMappingSettings = null, bool IsMasterMappingEnabled = false)
        {
            try
            {
                if (this.chosenHeader != null && this.chosenHeader.MappingRelationshipList != null)
                {
                    Subset[] subset = this.chosenHeader.MappingRelationshipList.SingleOrDefault(h => h.Number == number)?.Subsets;

                    if (subset != null)
                    {
                        foreach (Subset set in subset)
                        {
                            // Subset outputs are concatenated in array order, for example a text
                            // prefix followed by a computed address.
                            channel.FieldBusAddress += this.ExecuteSubset(channel, set);
                        }
                    }
                }

                // Runs after the field bus address is complete, because the settings entry is
                // chosen below by searching that string.
                if (this.chosenHeader.MasterMappingSupported && IsMasterMappingEnabled)
                {
                    if (this.chosenHeader != null && this.chosenHeader.SelectedMasterMappingRelationShipList != null)
                    {
                        // The make is the first distinct Make in list order. An empty settings
                        // list makes First throw, and a null list leaves the make null.
                        string selecteMake = masterPLCMappingSettings != null ? masterPLCMappingSettings.Select(m => m.Make).Distinct().First() : null;

                        // The master relationship set is the first whose Make equals the selected
                        // make. Its subsets are then taken by relationship number, just as for the
                        // field bus address.
                        Subset[] subset = this.chosenHeader.SelectedMasterMappingRelationShipList.FirstOrDefault(x => x.Make == selecteMake).MasterMappingRelationships.SingleOrDefault(h => h.Number == number)?.Subsets;

                        // A settings entry applies when its FBDeviceName occurs anywhere in the
                        // field bus address. More than one such entry throws, and none gives null
                        // for the device name, start address and notation.
                        string selectedMDM = masterPLCMappingSettings != null ? masterPLCMappingSettings.SingleOrDefault(m => channel.FieldBusAddress.Contains(m.FBDeviceName))?.SelectedDeviceName.Name : null;

                        string startAddr = masterPLCMappingSettings != null ? masterPLCMappingSettings.SingleOrDefault(m => channel.FieldBusAddress.Contains(m.FBDeviceName))?.MStartAddress : null;

                        // Writes the chosen device name into the Text of every MDMName subset,
                        // which ExecuteSubset then returns for those subsets.
                        subset?.Where(x => x.Type == SubsetType.MDMName).ToList().ForEach(s => s.Text = selectedMDM);

                        // A null notation is not equal to "dec", so with no matching entry
                        // DEC_TO_HEX still converts to hexadecimal. Lower-casing lets a setting of
                        // "DEC" also select decimal.
                        string notation = masterPLCMappingSettings != null ? masterPLCMappingSettings.SingleOrDefault(m => channel.FieldBusAddress.Contains(m.FBDeviceName))?.SelectedDeviceName.Notation.ToLower() : null;

                        if (subset != null)
                        {
                            foreach (Subset set in subset)
                            {
                                // Only the master path passes notation and startAddr; startAddr
                                // feeds LOCALSTARTADDR operands.
                                channel.MasterAddress += this.ExecuteSubset(channel, set, notation, IsMasterMappingEnabled, startAddr);
                            }
                        }
                    }
                }

                else if (this.chosenHeader.MasterMappingSupported && !IsMasterMappingEnabled)
                {
                    // Master mapping is supported but switched off, so the master address is
                    // cleared. When the header does not support it, MasterAddress is left as it
                    // is.
                    channel.MasterAddress = string.Empty;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same steps as the channel overload, applied to a channel bit with its own parsed
        /// addresses.
        /// </summary>
        public void ExecuteMappingRelationship(ChannelBitModel channel, int number, List<MasterPLCMappingSettings> masterPLCMappingSettings = null, bool IsMasterMappingEnabled = false)
        {
            try
            {
                if (this.chosenHeader != null && this.chosenHeader.MappingRelationshipList != null)
                {
                    Subset[] subset = this.chosenHeader.MappingRelationshipList.SingleOrDefault(h => h.Number == number)?.Subsets;

                    if (subset != null)
                    {
                        foreach (Subset set in subset)
                        {
                            channel.FieldBusAddress += this.ExecuteSubset(channel, set);
                        }
                    }
                }
                // As for channels, the master settings lookup below searches the FieldBusAddress
                // just built above.
                if (this.chosenHeader.MasterMappingSupported && IsMasterMappingEnabled)
                {
                    if (this.chosenHeader != null && this.chosenHeader.SelectedMasterMappingRelationShipList != null)
                    {
                        string selecteMake = masterPLCMappingSettings != null ? masterPLCMappingSettings.Select(m => m.Make).Distinct().First() : null;

                        Subset[] subset = this.chosenHeader.SelectedMasterMappingRelationShipList.FirstOrDefault(x => x.Make == selecteMake).MasterMappingRelationships.SingleOrDefault(h => h.Number == number)?.Subsets;

                        string selectedMDM = masterPLCMappingSettings != null ? masterPLCMappingSettings.SingleOrDefault(m => channel.FieldBusAddress.Contains(m.FBDeviceName))?.SelectedDeviceName.Name : null;

                        string startAddr = masterPLCMappingSettings != null ? masterPLCMappingSettings.SingleOrDefault(m => channel.FieldBusAddress.Contains(m.FBDeviceName))?.MStartAddress : null;

                        subset?.Where(x => x.Type == SubsetType.MDMName).ToList().ForEach(s => s.Text = selectedMDM);

                        string notation = masterPLCMappingSettings != null ? masterPLCMappingSettings.SingleOrDefault(m => channel.FieldBusAddress.Contains(m.FBDeviceName))?.SelectedDeviceName.Notation.ToLower() : null;

                        if (subset != null)
                        {
                            foreach (Subset set in subset)
                            {
                                channel.MasterAddress += this.ExecuteSubset(channel, set, notation, IsMasterMappingEnabled, startAddr);
                            }
                        }
                    }
                }
                else if (this.chosenHeader.MasterMappingSupported && !IsMasterMappingEnabled)
                {
                    channel.MasterAddress = string.Empty;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Turns one subset into text. Text and MDMName subsets return their stored Text, Address
        /// subsets return the result of their operations, and any other type returns an empty
        /// string. The field bus path relies on the defaults, so DEC_TO_HEX always converts to
        /// hexadecimal there.
        /// </summary>
        public string ExecuteSubset(ChannelModel channel, Subset subset, string notation = "", bool isMasterMappingEnabled = false, string startAddr = "")
        {
            try
            {
                switch (subset.Type)
                {
                    case SubsetType.Text:
                        return subset.Text;
                    case SubsetType.Address:
                        return this.ExecuteOperations(channel, subset.Operations, notation, isMasterMappingEnabled, startAddr);
                    // For master addresses this Text has already been replaced with the selected
                    // device name.
                    case SubsetType.MDMName:
                        return subset.Text;
                    default:
                        return string.Empty;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same dispatch as the channel overload, for a channel bit.
        /// </summary>
        public string ExecuteSubset(ChannelBitModel channel, Subset subset, string notation = "", bool isMasterMappingEnabled = false, string startAddr = "")
        {
            try
            {
                switch (subset.Type)
                {
                    case SubsetType.Text:
                        return subset.Text;
                    case SubsetType.Address:
                        return this.ExecuteOperations(channel, subset.Operations, notation, isMasterMappingEnabled, startAddr);
                    case SubsetType.MDMName:
                        return subset.Text;
                    default:
                        return string.Empty;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Evaluates the operations left to right into one nullable double that starts as null.
        /// NONE loads a value; ADD, SUBT, MUL, DIV and MOD combine it with an operand. FLOORR
        /// truncates, and DEC_TO_HEX may end evaluation early. Any arithmetic with a null side
        /// yields null, and a null result returns an empty string. Example for "I 12.3": COMPLETE
        /// loads 12.3, MUL 8 gives 98.4, FLOORR gives 98 and ADD 1 gives 99, returned as "99".
        /// </summary>
        public string ExecuteOperations(ChannelModel channel, Operation[] operations, string notation = "", bool isMasterMappingEnabled = false, string startAddr = "")
        {
            try
            {
                double? result = null;

                foreach (Operation op in operations)
                {
                    switch (op.OperationType)
                    {
                        // NONE replaces the accumulator instead of combining with it, so a value
                        // loaded earlier is discarded.
                        case AddressMappingOpeartion.NONE:
                            switch (op.OperandType)
                            {
                                // An Operand other than COMPLETE, MAJOR or MINOR, in any case,
                                // leaves the accumulator unchanged.
                                case OperandType.LOCALBASEADDR:
                                    switch (op.Operand.ToUpper())
                                    {
                                        case "COMPLETE":
                                            result = channel.CompleteAddress;
                                            break;
                                        case "MAJOR":
                                            result = channel.MajorAddress;
                                            break;
                                        case "MINOR":
                                            result = channel.MinorAddress;
                                            break;
                                    }
                                    break;
                                case OperandType.PARAMETER:
                                    // The parameter is the header entry whose Number equals
                                    // Operand read as an integer. When no entry matches, the null
                                    // value converts to 0, and duplicate numbers make
                                    // SingleOrDefault throw.
                                    result = Convert.ToDouble(this.chosenHeader.ParametersList.SingleOrDefault(p => p.Number == Convert.ToInt32(op.Operand))?.Value);
                                    break;
                                case OperandType.HEADERWORDSIZE:
                                    // Operand must be an AddressMappingMemoryType name, in any
                                    // case, or Enum.Parse throws. The memory types read INPUT
                                    // SizeOfIXInBytes, OUTPUT SizeOfQXInBytes, DATARECORD
                                    // SizeOfIWInBytes, FLAG SizeOfQWInBytes and TEMP
                                    // SizeOfSBInBytes.
                                    AddressMappingMemoryType headerMemoryType = (AddressMappingMemoryType)Enum.Parse(typeof(AddressMappingMemoryType), op.Operand.ToUpper());
                                    switch (headerMemoryType)
                                    {
                                        case AddressMappingMemoryType.INPUT:
                                            result = this.chosenHeader.SizeOfIXInBytes;
                                            break;
                                        case AddressMappingMemoryType.OUTPUT:
                                            result = this.chosenHeader.SizeOfQXInBytes;
                                            break;
                                        case AddressMappingMemoryType.DATARECORD:
                                            result = this.chosenHeader.SizeOfIWInBytes;
                                            break;
                                        case AddressMappingMemoryType.FLAG:
                                            result = this.chosenHeader.SizeOfQWInBytes;
                                            break;
                                        case AddressMappingMemoryType.TEMP:
                                            result = this.chosenHeader.SizeOfSBInBytes;
                                            break;
                                    }
                                    break;
                            }
                            break;
                        // An ADD applied while the accumulator is still null, such as one placed
                        // before any NONE, leaves it null.
                        case AddressMappingOpeartion.ADD:
                            switch (op.OperandType)
                            {
                                case OperandType.CONSTANT:
                                    result = result + Convert.ToDouble(op.Operand);
                                    break;
                                case OperandType.PARAMETER:
                                    // Uses the same parameter lookup as NONE: a missing entry adds
                                    // 0, and duplicate numbers throw.
                                    result = result + Convert.ToDouble(this.chosenHeader.ParametersList.SingleOrDefault(p => p.Number == Convert.ToInt32(op.Operand))?.Value);
                                    break;
                                case OperandType.LOCALBASEADDR:
                                    switch (op.Operand.ToUpper())
                                    {
                                        case "COMPLETE":
                                            result = result + channel.CompleteAddress;
                                            break;
                                        case "MAJOR":
                                            // For a type-2 address MajorAddress is null, so adding
                                            // it makes the whole result null and the subset empty.
                                            result = result + channel.MajorAddress;
                                            break;
                                        case "MINOR":
                                            result = result + channel.MinorAddress;
                                            break;
                                    }
                                    break;
                                // HEADERBYTESIZE adds half the selected size, while HEADERWORDSIZE
                                // below adds the full size. For example, with SizeOfIWInBytes 8,
                                // DATARECORD adds 4 here and 8 below.
                                case OperandType.HEADERBYTESIZE:
                                    AddressMappingMemoryType headerMemoryType = (AddressMappingMemoryType)Enum.Parse(typeof(AddressMappingMemoryType), op.Operand.ToUpper());
                                    switch (headerMemoryType)
                                    {
                                        case AddressMappingMemoryType.INPUT:
                                            result = result + (this.chosenHeader.SizeOfIXInBytes / 2);
                                            break;
                                        case AddressMappingMemoryType.OUTPUT:
                                            result = result + (this.chosenHeader.SizeOfQXInBytes / 2);
                                            break;
                                        case AddressMappingMemoryType.DATARECORD:
                                            result = result + (this.chosenHeader.SizeOfIWInBytes / 2);
                                            break;
                                        case AddressMappingMemoryType.FLAG:
                                            result = result + (this.chosenHeader.SizeOfQWInBytes / 2);
                                            break;
                                        case AddressMappingMemoryType.TEMP:
                                            result = result + (this.chosenHeader.SizeOfSBInBytes / 2);
                                            break;
                                    }
                                    break;
                                case OperandType.HEADERWORDSIZE:
                                    switch ((AddressMappingMemoryType)Enum.Parse(typeof(AddressMappingMemoryType), op.Operand.ToUpper()))
                                    {
                                        case AddressMappingMemoryType.INPUT:
                                            result = result + this.chosenHeader.SizeOfIXInBytes;
                                            break;
                                        case AddressMappingMemoryType.OUTPUT:
                                            result = result + this.chosenHeader.SizeOfQXInBytes;
                                            break;
                                        case AddressMappingMemoryType.DATARECORD:
                                            result = result + this.chosenHeader.SizeOfIWInBytes;
                                            break;
                                        case AddressMappingMemoryType.FLAG:
                                            result = result + this.chosenHeader.SizeOfQWInBytes;
                                            break;
                                        case AddressMappingMemoryType.TEMP:
                                            result = result + this.chosenHeader.SizeOfSBInBytes;
                                            break;
                                    }
                                    break;
                                case OperandType.LOCALSTARTADDR:
                                    result = result + Convert.ToDouble(startAddr);
                                    break;
                            }
                            break;
                        // SUBT, MUL, DIV and MOD act only with a CONSTANT operand; any other
                        // operand type leaves the accumulator unchanged.
                        case AddressMappingOpeartion.SUBT:
                            if (op.OperandType == OperandType.CONSTANT)
                            {
                                result = result - Convert.ToDouble(op.Operand);
                            }
                            break;
                        case AddressMappingOpeartion.MUL:
                            if (op.OperandType == OperandType.CONSTANT)
                            {
                                result = result * Convert.ToDouble(op.Operand);
                            }
                            break;
                        case AddressMappingOpeartion.DIV:
                            if (op.OperandType == OperandType.CONSTANT)
                            {
                                // The division is in double, so a constant 0 gives infinity or NaN
                                // rather than an exception.
                                result = result / Convert.ToDouble(op.Operand);
                            }
                            break;
                        case AddressMappingOpeartion.FLOORR:
                            // The cast truncates toward zero, so 98.4 becomes 98 and -1.5 becomes
                            // -1. A null accumulator makes the cast throw
                            // InvalidOperationException.
                            int floorValue = (int)result;
                            result = Convert.ToDouble(floorValue);
                            break;
                        case AddressMappingOpeartion.MOD:
                            if (op.OperandType == OperandType.CONSTANT)
                            {
                                // Example: 13 MOD 8 gives 5.
                                result = result % Convert.ToDouble(op.Operand);
                            }
                            break;
                        case AddressMappingOpeartion.DEC_TO_HEX:
                            // Unless notation is "dec", the value is cast to int and returned at
                            // once in hexadecimal, so no later operation runs; 26 becomes "1A".
                            // With "dec" this step is skipped and evaluation continues.
                            if (notation != "dec")
                            {
                                return this.CallDEC_TO_HEX((int)result);
                            }
                            break;
                    }
                }

                // A null accumulator prints as an empty string, and a fractional value is
                // formatted with the current culture.
                return result.ToString();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same evaluation as the channel overload, reading the bit's own CompleteAddress,
        /// MajorAddress and MinorAddress.
        /// </summary>
        public string ExecuteOperations(ChannelBitModel channel, Operation[] operations, string notation = "", bool isMasterMappingEnabled = false, string startAddr = "")
        {
            try
            {
                double? result = null;

                foreach (Operation op in operations)
                {
                    switch (op.OperationType)
                    {
                        case AddressMappingOpeartion.NONE:
                            switch (op.OperandType)
                            {
                                case OperandType.LOCALBASEADDR:
                                    switch (op.Operand.ToUpper())
                                    {
                                        case "COMPLETE":
                                            // A bit's CompleteAddress is always the parsed value,
                                            // since bits skip the STRING substitution.
                                            result = channel.CompleteAddress;
                                            break;
                                        case "MAJOR":
                                            result = channel.MajorAddress;
                                            break;
                                        case "MINOR":
                                            result = channel.MinorAddress;
                                            break;
                                    }
                                    break;
                                case OperandType.PARAMETER:
                                    result = Convert.ToDouble(this.chosenHeader.ParametersList.SingleOrDefault(p => p.Number == Convert.ToInt32(op.Operand))?.Value);
                                    break;
                                case OperandType.HEADERWORDSIZE:
                                    AddressMappingMemoryType headerMemoryType = (AddressMappingMemoryType)Enum.Parse(typeof(AddressMappingMemoryType), op.Operand.ToUpper());
                                    switch (headerMemoryType)
                                    {
                                        case AddressMappingMemoryType.INPUT:
                                            result = chosenHeader.SizeOfIXInBytes;
                                            break;
                                        case AddressMappingMemoryType.OUTPUT:
                                            result = chosenHeader.SizeOfQXInBytes;
                                            break;
                                        case AddressMappingMemoryType.DATARECORD:
                                            result = chosenHeader.SizeOfIWInBytes;
                                            break;
                                        case AddressMappingMemoryType.FLAG:
                                            result = chosenHeader.SizeOfQWInBytes;
                                            break;
                                        case AddressMappingMemoryType.TEMP:
                                            result = chosenHeader.SizeOfSBInBytes;
                                            break;
                                    }
                                    break;
                            }
                            break;
                        case AddressMappingOpeartion.ADD:
                            switch (op.OperandType)
                            {
                                case OperandType.CONSTANT:
                                    result = result + Convert.ToDouble(op.Operand);
                                    break;
                                case OperandType.PARAMETER:
                                    result = result + Convert.ToDouble(this.chosenHeader.ParametersList.SingleOrDefault(p => p.Number == Convert.ToInt32(op.Operand))?.Value);
                                    break;
                                case OperandType.LOCALBASEADDR:
                                    switch (op.Operand.ToUpper())
                                    {
                                        case "COMPLETE":
                                            result = result + channel.CompleteAddress;
                                            break;
                                        case "MAJOR":
                                            result = result + channel.MajorAddress;
                                            break;
                                        case "MINOR":
                                            result = result + channel.MinorAddress;
                                            break;
                                    }
                                    break;
                                case OperandType.HEADERBYTESIZE:
                                    AddressMappingMemoryType headerMemoryType = (AddressMappingMemoryType)Enum.Parse(typeof(AddressMappingMemoryType), op.Operand.ToUpper());
                                    switch (headerMemoryType)
                                    {
                                        case AddressMappingMemoryType.INPUT:
                                            result = result + (chosenHeader.SizeOfIXInBytes / 2);
                                            break;
                                        case AddressMappingMemoryType.OUTPUT:
                                            result = result + (chosenHeader.SizeOfQXInBytes / 2);
                                            break;
                                        case AddressMappingMemoryType.DATARECORD:
                                            result = result + (chosenHeader.SizeOfIWInBytes / 2);
                                            break;
                                        case AddressMappingMemoryType.FLAG:
                                            result = result + (chosenHeader.SizeOfQWInBytes / 2);
                                            break;
                                        case AddressMappingMemoryType.TEMP:
                                            result = result + (chosenHeader.SizeOfSBInBytes / 2);
                                            break;
                                    }
                                    break;
                                case OperandType.HEADERWORDSIZE:
                                    switch ((AddressMappingMemoryType)Enum.Parse(typeof(AddressMappingMemoryType), op.Operand.ToUpper()))
                                    {
                                        case AddressMappingMemoryType.INPUT:
                                            result = result + chosenHeader.SizeOfIXInBytes;
                                            break;
                                        case AddressMappingMemoryType.OUTPUT:
                                            result = result + chosenHeader.SizeOfQXInBytes;
                                            break;
                                        case AddressMappingMemoryType.DATARECORD:
                                            result = result + chosenHeader.SizeOfIWInBytes;
                                            break;
                                        case AddressMappingMemoryType.FLAG:
                                            result = result + chosenHeader.SizeOfQWInBytes;
                                            break;
                                        case AddressMappingMemoryType.TEMP:
                                            result = result + chosenHeader.SizeOfSBInBytes;
                                            break;
                                    }
                                    break;
                                case OperandType.LOCALSTARTADDR:
                                    result = result + Convert.ToDouble(startAddr);
                                    break;
                            }
                            break;
                        case AddressMappingOpeartion.SUBT:
                            if (op.OperandType == OperandType.CONSTANT)
                            {
                                result = result - Convert.ToDouble(op.Operand);
                            }
                            break;
                        case AddressMappingOpeartion.MUL:
                            if (op.OperandType == OperandType.CONSTANT)
                            {
                                result = result * Convert.ToDouble(op.Operand);
                            }
                            break;
                        case AddressMappingOpeartion.DIV:
                            if (op.OperandType == OperandType.CONSTANT)
                            {
                                result = result / Convert.ToDouble(op.Operand);
                            }
                            break;
                        case AddressMappingOpeartion.FLOORR:
                            int floorValue = (int)result;
                            result = Convert.ToDouble(floorValue);
                            break;
                        case AddressMappingOpeartion.MOD:
                            if (op.OperandType == OperandType.CONSTANT)
                            {
                                result = result % Convert.ToDouble(op.Operand);
                            }
                            break;
                        case AddressMappingOpeartion.DEC_TO_HEX:
                            if (notation != "dec")
                            {
                                // As for channels, returning here skips every remaining operation.
                                return this.CallDEC_TO_HEX((int)result);
                            }

                            break;
                    }
                }

                // Convert.ToString of a null boxed value returns an empty string, which matches
                // the channel overload.
                return Convert.ToString(result);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The "X" format gives upper-case digits with no prefix or padding, so 255 gives "FF".
        /// Negative numbers come out in two's complement, so -1 gives "FFFFFFFF".
        /// </summary>
        private string CallDEC_TO_HEX(int input)
        {
            return input.ToString("X");
        }
    }
}
