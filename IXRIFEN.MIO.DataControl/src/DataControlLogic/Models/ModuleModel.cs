/*
 * Holds one module's configuration as a bindable model and turns its parameter, channel and
 * device-memory descriptions into process-data sizes, offsets, address text and visibility.
 * BuildParametersList merges device parameters with stored project values into ParametersList,
 * hooks change handlers onto each entry, and sizes the word channels and memory areas. Later edits
 * arrive through ParameterModel_PropertyChanged, which keeps ProjectParameters and
 * DownloadableParameters in step and re-runs the visibility conditions for parameters, channels
 * and channel bits. Addressing chains across modules: CalculateOffsets adds the previous module's
 * memory sizes to its running offsets, ChannelVisible packs visible channels into per-area
 * TypeOffsets, and CalculateLocalAddresses joins both into each channel's and bit's address text.
 * SBDisabled gates the status-byte area throughout, and the port and query helpers size single
 * channels and rebuild their channel bits.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GalaSoft.MvvmLight;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.DataControlLogic;
using System.Diagnostics;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControl;
using System.ComponentModel;

namespace IXRIFEN.MIO.DataControlLogic.Models
{
    /// <summary>
    /// Abstract base for module models. Only the properties whose setters call RaisePropertyChanged
    /// notify bound views; the plain auto-properties change silently, so a view showing them must
    /// be refreshed by other means.
    /// </summary>
    public abstract class ModuleModel : ObservableObject
    {
        #region Protected Members
        protected int originalPosition;
        protected string origiralUserName = string.Empty;

        #endregion
        /// <summary>
        /// Derived module types must implement this; nothing in this base class calls it.
        /// </summary>
        public abstract void AcceptChanges();
        #region DisplayProperties
        public virtual string Name { get; set; }
        public virtual string OrderingCode { get; set; }
        public virtual string ErrorCode { get; set; }
        public virtual string Status { get; set; }
        public virtual string ImagePath { get; set; }
        /// <summary>
        /// Available Context Menu are listed as comma separated Values
        /// </summary>
        public virtual string ContextMenuItems { get; set; }
        public virtual string IconPath { get; set; }
        public virtual int SystemCurrentConsumption { get; set; }
        public virtual string Description { get; set; }
        public virtual int? SlotNo { get; set; }
        public virtual string SystemModuleSlotNo { get; set; }
        public virtual string UserName { get; set; }
        /// <summary>
        /// Holds only parameters whose value differs from their default.
        /// ParameterModel_PropertyChanged adds, updates and removes entries by Number, and
        /// BuildParametersList reads it to seed each model's starting value.
        /// </summary>
        public virtual List<Parameter> ProjectParameters { get; set; }
        public List<Parameter> DeviceParameters { get; set; }
        /// <summary>
        /// Most methods here read this list without a null check, so it is expected to be set
        /// before parameters are built or addresses are calculated.
        /// </summary>
        public virtual List<ChannelModel> ProcessDataChannels { get; set; }
        /// <summary>
        /// Entries are found by name in two ways: CalculateOffsets, SBDisabled and
        /// GetModuleChannelSizedFromDeviceMemoryInfo compare full names such as "Input word data
        /// (IW)" ignoring case, while the size updates look for a "(IW)" style substring with
        /// SingleOrDefault, so each area needs exactly one entry whose name fits both.
        /// </summary>
        public virtual List<DeviceMemoryTypeModel> DeviceMemoryInfo { get; set; }
        public virtual string VersionInfo { get; set; }
        /// <summary>
        /// Start of this module inside each area, in the same units as channel sizes and
        /// TypeOffset. CalculateOffsets sets these from the previous module;
        /// CalculateLocalAddresses adds each channel's TypeOffset to them.
        /// </summary>
        public int ModuleOffsetIX { get; set; }
        public int ModuleOffsetIW { get; set; }
        public int ModuleOffsetQX { get; set; }
        public int ModuleOffsetQW { get; set; }
        public int ModuleOffsetSB { get; set; }
        /// <summary>
        /// Parameter models queued for download to the device; entries are matched by Number in the
        /// change handler, or by Index and SubIndex during an upload build.
        /// </summary>
        public virtual List<ParameterModel> DownloadableParameters { get; set; }
        public bool IsUnknown { get; set; }
        public bool IsVersionMismatched { get; set; }
        public virtual int ModuleType { get; set; }//zero (or) non-zero
        public virtual int DeviceDriverUsed { get; set; }//zero (or) non-zero
        public virtual int ModuleDefinedWithStructure { get; set; }//zero or non-zero

        public virtual string ByteOrder { get; set; }

        public bool DeviceDescriptionPresent { get; set; }
        public virtual Specification[] Specifications { get; set; }
        //Device Specific Parameters should be sent as part of ParameterList property : List<Parameter> ParameterList{get;set;}
        public virtual List<Parameter> ParameterList { get; set; }
        /// <summary>
        /// Flat list built by BuildParametersList in which each parent model is followed directly
        /// by its sub-parameter models. Visibility conditions and both change handlers look entries
        /// up here by Number.
        /// </summary>
        public virtual ObservableCollection<ParameterModel> ParametersList { get; set; }
        public virtual List<DiagnosticParameter> HeaderDiagnosticList { get; set; }
        /// <summary>
        /// Per-area totals. ChannelVisible and the SBDisabled setter write into it without checking
        /// for null, so it must be assigned before either runs.
        /// </summary>
        public ModuleChannelSizes ModuleChannelSizes { get; set; }
        public virtual List<DiagnosticParameter> SlotDiagnosticList { get; set; }
        public virtual List<ErrorCode> ErrorCodeList { get; set; }
        /// <summary>
        /// Backing field; the setter raises a change notification so a bound view picks up a
        /// replaced collection.
        /// </summary>
        ObservableCollection<ChannelModel> filteredProcessDataChannels = null;
        public ObservableCollection<ChannelModel> FilteredProcessDataChannels
        {
            get { return filteredProcessDataChannels; }
            set { filteredProcessDataChannels = value; RaisePropertyChanged("FilteredProcessDataChannels"); }
        }
        /// <summary>
        /// This property gets updated on connecting header module
        /// </summary>
        public int SBSize { get; set; }
        /// <summary>
        /// Backing field for IsDirty; each assignment notifies, even when the value is unchanged.
        /// </summary>
        bool isDirty;
        public bool IsDirty
        {
            get { return isDirty; }
            set { isDirty = value; RaisePropertyChanged("IsDirty"); }
        }
        /// <summary>
        /// Starts as true, so a new module counts as a primary header until told otherwise.
        /// </summary>
        bool isPrimaryHeader = true;
        public bool IsPrimaryHeader
        {
            get { return isPrimaryHeader; }
            set { isPrimaryHeader = value; RaisePropertyChanged("IsPrimaryHeader"); }
        }
        bool isConnectedToUsb;
        public bool IsConnectedToUsb
        {
            get { return isConnectedToUsb; }
            set { isConnectedToUsb = value; RaisePropertyChanged("IsConnectedToUsb"); }
        }
        public HeaderStatus HeaderStatus
        {
            get;
            set;
        }
        public bool RequiresHeaderAssembly { get; set; }
        #endregion

        /// <summary>
        /// Sets this module's start offset in each area by adding the previous module's area size
        /// to that module's own offset, so calling it module by module in order yields cumulative
        /// offsets. Example: previous IX offset 4 and IX size 8 give this module an IX offset of
        /// 12.
        /// </summary>
        public void CalculateOffsets(ModuleModel previousModule)
        {
            // The first module in a chain has no predecessor and starts every area at zero.
            if (previousModule == null)
            {
                ModuleOffsetIX = 0;
                ModuleOffsetIW = 0;
                ModuleOffsetQX = 0;
                ModuleOffsetQW = 0;
                ModuleOffsetSB = 0;
                return;
            }
            List<DeviceMemoryTypeModel> deviceMemoryInfo = (previousModule != null) ? previousModule.DeviceMemoryInfo : null;
            // Without memory info on the previous module, every offset keeps whatever value it
            // already held; nothing is reset here.
            if (deviceMemoryInfo == null)
                return;

            // Names are compared ignoring case. An area with no matching entry leaves that offset
            // unchanged instead of copying the previous one.
            DeviceMemoryTypeModel deviceMemoryInfoIX = (previousModule != null) ? (from m in deviceMemoryInfo where m.Name.ToLower().Equals("Input Bit data (IX)".ToLower()) select m).FirstOrDefault() : null;
            if (deviceMemoryInfoIX != null)
            {
                ModuleOffsetIX = deviceMemoryInfoIX.Size + previousModule.ModuleOffsetIX;
            }
            DeviceMemoryTypeModel deviceMemoryInfoIW = (from m in deviceMemoryInfo where m.Name.ToLower().Equals("Input word data (IW)".ToLower()) select m).FirstOrDefault();
            if (deviceMemoryInfoIW != null)
            {
                ModuleOffsetIW = deviceMemoryInfoIW.Size + previousModule.ModuleOffsetIW;
            }
            DeviceMemoryTypeModel deviceMemoryInfoQX = (from m in deviceMemoryInfo where m.Name.ToLower().Equals("Output Bit data (QX)".ToLower()) select m).FirstOrDefault();
            if (deviceMemoryInfoQX != null)
            {
                ModuleOffsetQX = deviceMemoryInfoQX.Size + previousModule.ModuleOffsetQX;
            }
            DeviceMemoryTypeModel deviceMemoryInfoQW = (from m in deviceMemoryInfo where m.Name.ToLower().Equals("Output word data (QW)".ToLower()) select m).FirstOrDefault();
            if (deviceMemoryInfoQW != null)
            {
                ModuleOffsetQW = deviceMemoryInfoQW.Size + previousModule.ModuleOffsetQW;
            }
            // With the status bytes switched off, ModuleOffsetSB is not touched at all and keeps
            // its earlier value.
            if (!SBDisabled)
            {
                DeviceMemoryTypeModel deviceMemoryInfoSB = (from m in deviceMemoryInfo where m.Name.ToLower().Equals("Status Bytes (SB)".ToLower()) select m).FirstOrDefault();
                if (deviceMemoryInfoSB != null)
                {
                    ModuleOffsetSB = deviceMemoryInfoSB.Size + previousModule.ModuleOffsetSB;
                }
            }
        }
        /// <summary>
        /// Writes each visible channel's address, its address text and its channel bits' address
        /// text, using the module offsets and each channel's TypeOffset. ChannelVisible and
        /// CalculateOffsets should have run first, since both feed the numbers used here.
        /// </summary>
        public void CalculateLocalAddresses()
        {
            if (ProcessDataChannels != null && ProcessDataChannels.Count > 0)
            {
                for (int i = 0; i < ProcessDataChannels.Count; i++)
                {
                    ChannelModel info = ProcessDataChannels[i];
                    // Stays zero for hidden channels, whose address fields are left as they were.
                    int offset = 0;
                    if (info.IsVisible)
                    {
                        ChannelType infoType;
                        // A Type or DataType that does not parse ends the whole pass, so every
                        // channel after it keeps its old addresses.
                        if (!Enum.TryParse<ChannelType>(info.Type, true, out infoType))
                        {
                            return;
                        }
                        ChannelAndParameterDataType dataTypeEnum;
                        if (!Enum.TryParse<ChannelAndParameterDataType>(info.DataType.ToUpper(), out dataTypeEnum))
                        {
                            return;
                        }
                        // Bit and status areas use the byte position directly; word areas halve
                        // it. Example: IW offset 6 and TypeOffset 3 give LocalAddress 9 / 2 = 4
                        // and ChannelWordOffset 9.
                        switch (infoType)
                        {
                            case ChannelType.IX:
                                offset = ModuleOffsetIX;
                                info.LocalAddress = offset + info.TypeOffset;
                                info.ChannelBitOffset = ModuleOffsetIX + info.TypeOffset;
                                break;
                            case ChannelType.IW:
                                offset = ModuleOffsetIW;
                                if (info.DataType == "ARRAY_OF_WORD")
                                {
                                    info.LocalAddress = (offset + info.TypeOffset) / 2;
                                    info.ChannelWordOffset = ModuleOffsetIW + info.TypeOffset;
                                }
                                else
                                {
                                    info.LocalAddress = (offset + info.TypeOffset) / 2;
                                    info.ChannelWordOffset = ModuleOffsetIW + info.TypeOffset;
                                }
                                break;
                            case ChannelType.QX:
                                offset = ModuleOffsetQX;
                                info.LocalAddress = offset + info.TypeOffset;
                                info.ChannelBitOffset = ModuleOffsetQX + info.TypeOffset;
                                break;
                            case ChannelType.QW:
                                offset = ModuleOffsetQW;
                                info.LocalAddress = (offset + info.TypeOffset) / 2;
                                info.ChannelWordOffset = ModuleOffsetQW + info.TypeOffset;
                                break;
                            case ChannelType.SB:
                                offset = ModuleOffsetSB;
                                info.LocalAddress = offset + info.TypeOffset;
                                info.ChannelBitOffset = ModuleOffsetSB + info.TypeOffset;
                                break;
                        }
                        // Builds the address text shown for the channel; word areas and bit areas
                        // count differently, so they get separate layouts.
                        switch (infoType)
                        {
                            case ChannelType.IW:
                            case ChannelType.QW:
                                switch (dataTypeEnum)
                                {
                                    case ChannelAndParameterDataType.BYTE:
                                        // Shows the word address plus which byte inside it holds
                                        // the data. Example: offset 6, TypeOffset 3, LocalAddress
                                        // 4 gives "IW 4 (BYTE 1)" because 9 % 2 is 1.
                                        info.LocalAddressDisplay = string.Format("{0} {1} ({3} {2})", info.Type, info.LocalAddress, (offset + info.TypeOffset) % 2, ChannelAndParameterDataType.BYTE);
                                        break;
                                    case ChannelAndParameterDataType.INT:
                                    case ChannelAndParameterDataType.WORD:
                                        info.LocalAddressDisplay = string.Format("{0} {1}", info.Type, info.LocalAddress);
                                        break;
                                    case ChannelAndParameterDataType.ARRAY_OF_BIT:
                                        info.LocalAddressDisplay = string.Empty;
                                        // A zero or negative size leaves the text empty.
                                        // SizeoftheChannel is in bytes and two bytes make a word.
                                        if (info.SizeoftheChannel > 0)
                                        {
                                            // Odd sizes reach one word further than even ones.
                                            // Example: LocalAddress 4 with size 5 shows "IW 4 - IW
                                            // 6" (4 + 5/2); with size 6 it also shows "IW 4 - IW
                                            // 6" (4 + 3 - 1).
                                            if (info.SizeoftheChannel % 2 != 0)
                                            {
                                                info.LocalAddressDisplay = string.Format("{0} {1} - {0} {2}", info.Type, info.LocalAddress, info.LocalAddress + info.SizeoftheChannel / 2);
                                            }
                                            else
                                            {
                                                info.LocalAddressDisplay = string.Format("{0} {1} - {0} {2}", info.Type, info.LocalAddress, (info.LocalAddress + info.SizeoftheChannel / 2) - 1);
                                            }
                                        }
                                        break;
                                    case ChannelAndParameterDataType.ARRAY_OF_WORD:
                                        info.LocalAddressDisplay = string.Empty;
                                        if (info.SizeoftheChannel > 0)
                                        {
                                            // Example: LocalAddress 4 with 6 bytes spans three
                                            // words and shows "IW 4 - IW 6".
                                            info.LocalAddressDisplay = string.Format("{0} {1} - {0} {2}", info.Type, info.LocalAddress, (info.LocalAddress + info.SizeoftheChannel / 2) - 1);
                                        }

                                        break;
                                    default:
                                        //If data type is used by any slave which doesn't understand what data type is WORD or LWORD  for eg- PdData - the given below condition will take care.
                                        info.LocalAddressDisplay = string.Format("{0} {1} - {0} {2}", info.Type, info.LocalAddress, (info.LocalAddress + info.SizeoftheChannel / 2) - 1);
                                        break;
                                }
                                break;
                            case ChannelType.IX://IX, QX, SB are zero-based
                            case ChannelType.QX:
                            case ChannelType.SB:
                                switch (dataTypeEnum)
                                {
                                    case ChannelAndParameterDataType.BYTE:
                                        // A byte in a bit area is shown as one address.
                                        info.LocalAddressDisplay = String.Format("{0} {1}", new object[] { info.Type, info.LocalAddress });
                                        break;
                                    default:
                                        // Other types show a range of size entries counted from
                                        // the start. Example: IX channel at LocalAddress 3 with
                                        // size 8 shows "IX 3 - IX 10".
                                        info.LocalAddressDisplay = String.Format("{0} {1} - {0} {2}", new object[] { info.Type, info.LocalAddress, info.LocalAddress + info.SizeoftheChannel - 1 });
                                        break;
                                }
                                break;
                
                            default:
                                break;
                        }

                        // Channels that are not bit-splittable, or that have no channel bits, get
                        // no per-bit text unless their data type is ARRAY_OF_BIT or ARRAY_OF_WORD,
                        // which are handled below.
                        if (Convert.ToBoolean(info.BitSplitableChannel) == false || info.ChannelBits == null)
                        {
                            if (info.DataType != ChannelAndParameterDataType.ARRAY_OF_BIT.ToString() && info.DataType != ChannelAndParameterDataType.ARRAY_OF_WORD.ToString())
                            {
                                continue;
                            }
                        }
                        int localAddress;
                        int counter = 0;
                        switch (infoType)
                        {
                            case ChannelType.IW:
                            case ChannelType.QW:
                                counter = 0;
                                switch (dataTypeEnum)
                                {
                                    // Each bit gets the channel text with a bit number that
                                    // restarts every eight bits. Example: with text "IW 4 (BYTE
                                    // 1)" the ninth bit becomes "IW 4 (BYTE 1).0".
                                    case ChannelAndParameterDataType.BYTE:
                                        for (int j = 0; j < info.ChannelBits.Length; j++)
                                        {
                                            info.ChannelBits[j].LocalAddressDisplay = String.Format("{0}.{1}", info.LocalAddressDisplay, counter);
                                            info.ChannelBits[j].DataType = ChannelAndParameterDataType.BOOL.ToString();
                                            counter++;
                                            if ((j + 1) % 8 == 0 && j != 0)
                                            {
                                                counter = 0;
                                            }
                                        }
                                        break;
                                    case ChannelAndParameterDataType.ARRAY_OF_BIT:
                                        #region Array of 8 bitsc
                                        // Each entry stands for one byte, two per word. Example:
                                        // from LocalAddress 4 the entries read "IW 4 (Byte 0)",
                                        // "IW 4 (Byte 1)", "IW 5 (Byte 0)".
                                        localAddress = info.LocalAddress;
                                        for (int j = 0; j < info.ChannelBits?.Length; j++)
                                        {
                                            info.ChannelBits[j].LocalAddressDisplay = string.Format("{0} {1} (Byte {2})", info.Type, localAddress, counter);
                                            info.ChannelBits[j].DataType = ChannelAndParameterDataType.BYTE.ToString();
                                            counter++;
                                            if ((j + 1) % 2 == 0 && j != 0)
                                            {
                                                counter = 0;
                                                localAddress = localAddress + 1;
                                            }
                                        }

                                        #endregion
                                        break;
                                    //NOTE: DataType is set to PARAMETER for backward compatibility.
                                    //DataTypes are now changed to ARRAY_OF_WORD and ARRAY_OF_BIT for modbus and parameter support respectively.
                                    case ChannelAndParameterDataType.ARRAY_OF_WORD:
                                        #region Array of 16 bitsc
                                        // Each entry stands for one whole word. Example: from
                                        // LocalAddress 4 the entries read "IW 4", "IW 5", "IW 6".
                                        localAddress = info.LocalAddress;
                                        for (int j = 0; j < info.ChannelBits?.Length; j++)
                                        {
                                            info.ChannelBits[j].LocalAddressDisplay = string.Format("{0} {1}", info.Type, localAddress);
                                            info.ChannelBits[j].DataType = ChannelAndParameterDataType.WORD.ToString();
                                            localAddress = localAddress + 1;
                                            counter++;
                                        }

                                        #endregion
                                        break;
                                    default:
                                        #region 2 Bytes
                                        // Sixteen bits share each word. Example: from LocalAddress
                                        // 4 the bits read "IW 4.0" to "IW 4.15", then "IW 5.0".
                                        localAddress = info.LocalAddress;
                                        for (int j = 0; j < info.ChannelBits.Length; j++)
                                        {
                                            info.ChannelBits[j].LocalAddressDisplay = String.Format("{0} {1}.{2}", info.Type, localAddress, counter);
                                            info.ChannelBits[j].DataType = ChannelAndParameterDataType.BOOL.ToString();
                                            counter++;
                                            if ((j + 1) % 16 == 0 && j != 0)
                                            {
                                                counter = 0;
                                                localAddress = localAddress + 1;
                                            }
                                        }
                                        #endregion
                                        break;
                                }
                                break;
                            case ChannelType.IX:
                            case ChannelType.QX:
                            case ChannelType.SB:
                                // Bit areas group eight bits per address. Example: from
                                // LocalAddress 3 the bits read "IX 3.0" to "IX 3.7", then "IX
                                // 4.0".
                                localAddress = info.LocalAddress;
                                for (int j = 0; j < info.ChannelBits.Length; j++)
                                {
                                    // Only the bit areas give each channel bit its own numeric
                                    // LocalAddress, one per bit counted from the channel start.
                                    info.ChannelBits[j].LocalAddress = info.LocalAddress + j;
                                    info.ChannelBits[j].LocalAddressDisplay = String.Format("{0} {1}.{2}", info.Type, localAddress, counter);
                                    info.ChannelBits[j].DataType = ChannelAndParameterDataType.BOOL.ToString();
                                    counter++;
                                    if ((j + 1) % 8 == 0 && j != 0)
                                    {
                                        counter = 0;
                                        localAddress = localAddress + 1;
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method triggers the process of calculating offsets of the current module
        /// </summary>
        public void CalculateProcessData(ModuleModel previousModule)
        {
            // Only offsets are computed here; CalculateLocalAddresses still has to run afterwards
            // for channel addresses to follow the new offsets.
            CalculateOffsets(previousModule);
        }
        /// <summary>
        /// Puts each parameter model back to its default through ResetToDefault; a null or empty
        /// list does nothing.
        /// </summary>
        public virtual void ResetParametersToDefault()
        {
            if (ParametersList != null && ParametersList.Count > 0)
            {
                foreach (var parameter in ParametersList)
                {
                    //Mapping parameters shouldn't be resetted.
                    if (parameter.Group.ToUpper().Equals("MAPPING PARAMETERS"))
                    {
                        continue;
                    }
                    parameter.ResetToDefault();
                }
            };
        }
        /// <summary>
        /// Extracts a sub-parameter's value from its parent's integer value and returns it as a
        /// decimal string; an empty parent value yields "0". Input that Convert.ToInt32 cannot
        /// parse throws.
        /// </summary>
        string CalculateSubParameterValue(string parentValue, string dataType, int bitSize, int startBit)
        {
            if (string.IsNullOrEmpty(parentValue))
            {
                return 0.ToString();
            }
            int parentvalue = Convert.ToInt32(parentValue);
            int byteSize = 0;
            // The data type only sets the width of the working bit arrays; unknown types count as
            // one byte.
            switch (dataType.ToLower())
            {
                case "byte":
                    byteSize = 1;
                    break;
                case "word":
                    byteSize = 2;
                    break;
                case "dword":
                case "int":
                    byteSize = 4;
                    break;
                default:
                    byteSize = 1;
                    break;
            }
            // BitArray puts bit 0 of the first byte at index 0, so index n here is bit n of the
            // parent value.
            BitArray intBit = new BitArray(BitConverter.GetBytes(parentvalue));
            BitArray bits = new BitArray(byteSize * 8);
            BitArray resultBits = new BitArray(byteSize * 8);

            // Copies bits from startBit up to, but not including, bitSize into the result from
            // index 0. Example: parent 171 (bits 7, 5, 3, 1, 0 set) with startBit 4 and bitSize 8
            // copies bits 4 to 7 and returns "10"; startBit 0 and bitSize 4 returns "11".
            for (int bit = startBit, i = 0; bit < bitSize; bit++, i++)
            {
                resultBits[i] = intBit[bit];
                bits[bit] = intBit[bit];
            }
            int[] array = new int[1];
            // The result has at most 32 bits, so it fits the single int that CopyTo fills.
            resultBits.CopyTo(array, 0);
            return array[0].ToString();
        }
        /// <summary>
        /// Reflect modified value properties to a generic collection of ParameterModel
        /// </summary>
        /// <param name="deviceParameters">List of device specific values for corresponding project parameters</param>
        /// <param name="projectParameters">List of parameters included in project</param>
        public void BuildParametersList(IList<Parameter> deviceParameters, IList<Parameter> projectParameters, bool isUpload = false)
        {
            // Builds ParametersList from the device parameters, seeds values from the matching
            // project parameters, hooks change handlers and then sizes channels and memory areas.
            // It should run once per list, since every call appends to ParametersList and adds
            // handlers again.
            Parameter projectParameter = null;
            ParameterModel downloadableParameter = null;
            try
            {
                // A list that exists but is empty returns before anything is built, leaving
                // ParametersList and the channel sizes unchanged.
                if (deviceParameters != null && deviceParameters.Count <= 0) // Added to handle YT-Line devices which doesn't have device parameters by default.. 
                {
                    return;
                }
                if (ParametersList == null)
                {
                    ParametersList = new ObservableCollection<ParameterModel>();
                }
                // Walks a copy of the device list, so the loop is not disturbed if the list is
                // changed meanwhile.
                foreach (Parameter parameter in deviceParameters.ToArray())
                {
                    ParameterModel parameterModel = new ParameterModel(parameter, false);
                    // During an upload, project parameters are matched by Index and SubIndex;
                    // otherwise by Number. SingleOrDefault throws if more than one project
                    // parameter matches.
                    projectParameter = (isUpload) ? ((projectParameters != null) ? projectParameters.SingleOrDefault(p => p.Index == parameter.Index && p.SubIndex == parameter.SubIndex) : null) :
                        ((projectParameters != null) ? projectParameters.SingleOrDefault(p => p.Number == parameter.Number) : null);

                    if (projectParameter != null)
                    {
                        String value = projectParameter.Value;
                        //Mapping value property of builder and device level parameter list
                        //In case EditMethod type is options, validation should not be done b'cause some devices fails in t_spec and its not a part of instantaion validation.
                        if (parameterModel.EditMethod.Type.ToLower() == "multichoice")
                        {
                            // For multiple-choice parameters the stored value is taken only when
                            // it equals an option Id; otherwise the model keeps its device value.
                            // A value that is not a whole number throws from Convert.ToInt32.
                            if (parameterModel.EditMethod.Options.FirstOrDefault(op => op.Id == Convert.ToInt32(value)) != null)
                            {
                                parameterModel.SetOriginalValue(value);
                                parameterModel.Value = value;
                            }
                        }
                        else
                        {
                            parameterModel.SetOriginalValue(value);
                            parameterModel.Value = value;
                        }
                        // A queued download entry for the same parameter is given the project
                        // value, matched the same way as the project parameter above.
                        downloadableParameter = (isUpload) ? ((DownloadableParameters != null) ? DownloadableParameters.FirstOrDefault(p => p.Index == parameter.Index && p.SubIndex == parameter.SubIndex) : null) :
                            (DownloadableParameters != null) ? DownloadableParameters.FirstOrDefault(p => p.Number == parameter.Number) : null;
                        if (downloadableParameter != null)
                        {
                            downloadableParameter.Value = value;
                        }
                        //Downloadable-parameters should be separated from project-parameters
                        if (parameterModel.DownloadEvent == 2 && parameterModel.IsDefaultValueChanged)
                        {
                            // The new model is added even if an entry with the same Number is
                            // already queued, so the list can hold both.
                            if (DownloadableParameters == null)
                            {
                                DownloadableParameters = new List<ParameterModel>();
                            }
                            DownloadableParameters.Add(parameterModel);
                        }
                    }
                    #region  For YT-Line, handle Process Status Update Function by defaulting PD-Out, validity and PQI bit values to zero when PSU for the port is disabled.
                    // Setting SBDisabled here also marks every SB channel and zeroes
                    // ModuleChannelSizes.SBSize, so offsets and sizes computed later leave out the
                    // status bytes.
                    if (parameterModel.Index == 6151 && parameterModel.SubIndex == 5)//Process Status Update-Function.
                    {
                        if (parameterModel.Value == ((int)(PSUMode.PSUNotUsed)).ToString())
                        {
                            SBDisabled = true;
                        }
                    }
                    #endregion
                    //Note: parameter instance at device level list will recieve all property change events on UI, hence doesn't requires event registration.
                    parameterModel.PropertyChanged += ParameterModel_PropertyChanged;
                    // Editable only when the source flag is true and Access is not 1;
                    // sub-parameters below take the same flags from their parent.
                    parameterModel.OfflineEditable = (parameter.OfflineEditable == true && parameter.Access != 1) ? true : false;
                    parameterModel.OnlineEditable = (parameter.OnlineEditable == true && parameter.Access != 1) ? true : false;
                    ParametersList.Add(parameterModel);
                    //In case parent parameters has 8 bit sub-parameters, data from parent should be split and should be assigned to corresponding values in the range of 0-255.
                    if (parameter.SubParameters != null && parameter.SubParameters.Count > 0)
                    {
                        // Sub-parameters are added right after their parent, keeping each group
                        // together in ParametersList.
                        parameter.SubParameters.ForEach(subParam =>
                        {
                            ParameterModel subParameterModel = new ParameterModel(subParam, true);
                            subParameterModel.Parent = parameterModel;
                            // While IsInitializing is true, subParameterModel_PropertyChanged
                            // ignores ByteValue changes, so seeding the value below does not write
                            // back into the parent.
                            subParameterModel.IsInitializing = true;
                            subParameterModel.OfflineEditable = (parameter.OfflineEditable == true && parameter.Access != 1) ? true : false;
                            subParameterModel.OnlineEditable = (parameter.OnlineEditable == true && parameter.Access != 1) ? true : false;
                            if (!string.IsNullOrEmpty(parameterModel.Value))
                            {
                                // The split uses the parent's data type and the sub-parameter's bit size and start bit.
                                var subParameterValue = CalculateSubParameterValue(parameterModel.Value, parameterModel.DataType, subParameterModel.BitSize, subParameterModel.StartBit);
                                subParameterModel.Value = subParameterValue;
                            }
                            subParameterModel.IsInitializing = false;

                            // Sub-parameters get only the ByteValue handler, not
                            // ParameterModel_PropertyChanged, so their edits reach the project
                            // lists only through the parent.
                            subParameterModel.PropertyChanged += subParameterModel_PropertyChanged;
                            ParametersList.Add(subParameterModel);
                        });
                    }
                }
                // Runs after every parameter is added, because a visibility condition can refer to
                // a parameter that comes later in the list.
                foreach (var parameterGroup in ParametersList)
                {
                    // ParameterModel_PropertyChanged returns straight away on ModbusValue, so this
                    // copy causes no project-list updates.
                    parameterGroup.ModbusValue = parameterGroup.Value;
                    parameterGroup.IsVisible = CalculateParameterVisibility(parameterGroup.Parameter);
                }
                #region Consolidate ProcessData
                // Modules with read and write data channels take those channel sizes from the size
                // parameters, which are counted in words. A missing size parameter leaves the size
                // at 0.
                if (ProcessDataChannels.Where(x => x.Channel.Name.DefaultText == "Read data" || x.Channel.Name.DefaultText == "Write data").ToList().Count > 0)
                {
                    Int32 readDataSize = 0;
                    Int32 writeDataSize = 0;
                    if (ParametersList.Where(x => x.Parameter.Name.DefaultText == "Size of read data").ToList().Count > 0)
                    {
                        readDataSize = Convert.ToInt32(ParametersList.Where(x => x.Parameter.Name.DefaultText == "Size of read data").ToList().FirstOrDefault().Value);
                    }
                    if (ParametersList.Where(x => x.Parameter.Name.DefaultText == "Size of write data").ToList().Count > 0)
                    {
                        writeDataSize = Convert.ToInt32(ParametersList.Where(x => x.Parameter.Name.DefaultText == "Size of write data").ToList().FirstOrDefault().Value);
                    }
                    //Only one can be configured.
                    ChannelModel readDataChannelInfo = (ProcessDataChannels.Where(x => x.Channel.Name.DefaultText == "Read data").ToList().FirstOrDefault());
                    // Words become bytes. Example: a read size of 3 gives SizeoftheChannel 6, and
                    // CreateChannelBitsForModbusQueries then builds three word entries.
                    readDataChannelInfo.SizeoftheChannel = readDataSize * 2;
                    CreateChannelBitsForModbusQueries(readDataChannelInfo, readDataChannelInfo.SizeoftheChannel, ChannelType.IW.ToString());

                    ChannelModel writeDataChannelInfo = (ProcessDataChannels.Where(x => x.Channel.Name.DefaultText == "Write data").ToList().FirstOrDefault());
                    writeDataChannelInfo.SizeoftheChannel = writeDataSize * 2;
                    CreateChannelBitsForModbusQueries(writeDataChannelInfo, writeDataChannelInfo.SizeoftheChannel, ChannelType.QW.ToString());
                }
                // Sums every IW channel, visible or not, unlike UpdateDeviceMemoryInfo, which
                // counts visible channels only. Example: IW channels of 6 and 4 bytes set the IW
                // memory entry to 10.
                List<ChannelModel> selectedInputChannelList = (from pInfo in this.ProcessDataChannels where pInfo.Type == ChannelType.IW.ToString() select pInfo).ToList();
                Int32 inputChannelSize = 0;
                if (selectedInputChannelList != null)
                {
                    foreach (var channelInfo in selectedInputChannelList)
                    {
                        inputChannelSize += channelInfo.SizeoftheChannel;
                    }
                }
                (from mInfo in DeviceMemoryInfo where mInfo.Name.Contains("(IW)") select mInfo).SingleOrDefault().Size = inputChannelSize;

                List<ChannelModel> selectedOutputChannelList = (from pInfo in this.ProcessDataChannels where pInfo.Type == ChannelType.QW.ToString() select pInfo).ToList();
                Int32 OutputChannelSize = 0;
                if (selectedOutputChannelList != null)
                {
                    foreach (var channelInfo in selectedOutputChannelList)
                    {
                        OutputChannelSize += channelInfo.SizeoftheChannel;
                    }
                }
                (from mInfo in DeviceMemoryInfo where mInfo.Name.Contains("(QW)") select mInfo).SingleOrDefault().Size = OutputChannelSize;
                // Channel visibility is worked out after the memory sizes above, so those sizes
                // still include channels that end up hidden.
                if (ProcessDataChannels != null)
                {
                    foreach (var channel in this.ProcessDataChannels)
                    {
                        channel.IsVisible = CalculateChannelVisibility(channel.Channel);
                        if (channel.ChannelBits != null)
                        {
                            foreach (var channelbit in channel.ChannelBits)
                            {
                                channelbit.IsVisible = CalculateChannelBitVisibility(channelbit.ChannelBit);
                            }
                        }
                    }

                }
                #endregion
            }
            catch (Exception)
            {
                throw;

            }
        }
        /// <summary>
        /// Backing field; true while any model in ParametersList reports IsDirty, as recomputed by
        /// the change handler.
        /// </summary>
        bool isParameterCollectionDirty;
        public bool IsParameterCollectionDirty
        {
            get { return isParameterCollectionDirty; }
            set { isParameterCollectionDirty = value; RaisePropertyChanged("IsParameterCollectionDirty"); }
        }
        /// <summary>
        /// Sets each area's memory size to the sum of its visible channels' sizes; CalculateOffsets
        /// on the next module reads these sizes. Example: visible IW channels of 4 and 2 bytes give
        /// an IW size of 6.
        /// </summary>
        public void UpdateDeviceMemoryInfo()
        {
            try
            {
                if (this.ProcessDataChannels != null && this.ProcessDataChannels.Count > 0)
                {
                    // Visible channels only; hidden channels add nothing to any area.
                    List<ChannelModel> selectedInputChannelList = (from pInfo in this.ProcessDataChannels where pInfo.Type == ChannelType.IW.ToString() && pInfo.IsVisible == true select pInfo).ToList();
                    Int32 inputChannelSize = 0;
                    foreach (var channelInfo in selectedInputChannelList)
                    {
                        inputChannelSize += channelInfo.SizeoftheChannel;
                    }
                    (from mInfo in DeviceMemoryInfo where mInfo.Name.Contains("(IW)") select mInfo).SingleOrDefault().Size = inputChannelSize;

                    List<ChannelModel> selectedOutputChannelList = (from pInfo in this.ProcessDataChannels where pInfo.Type == ChannelType.QW.ToString() && pInfo.IsVisible == true select pInfo).ToList();
                    Int32 OutputChannelSize = 0;
                    foreach (var channelInfo in selectedOutputChannelList)
                    {
                        OutputChannelSize += channelInfo.SizeoftheChannel;
                    }
                    (from mInfo in DeviceMemoryInfo where mInfo.Name.Contains("(QW)") select mInfo).SingleOrDefault().Size = OutputChannelSize;


                    List<ChannelModel> selectedInChannelList = (from pInfo in this.ProcessDataChannels where pInfo.Type == ChannelType.IX.ToString() && pInfo.IsVisible == true select pInfo).ToList();
                    Int32 inChannelSize = 0;
                    foreach (var channelInfo in selectedInChannelList)
                    {
                        inChannelSize += channelInfo.SizeoftheChannel;
                    }
                    (from mInfo in DeviceMemoryInfo where mInfo.Name.Contains("(IX)") select mInfo).SingleOrDefault().Size = inChannelSize;

                    List<ChannelModel> selectedOutChannelList = (from pInfo in this.ProcessDataChannels where pInfo.Type == ChannelType.QX.ToString() && pInfo.IsVisible == true select pInfo).ToList();
                    Int32 OutChannelSize = 0;
                    foreach (var channelInfo in selectedOutChannelList)
                    {
                        OutChannelSize += channelInfo.SizeoftheChannel;
                    }
                    (from mInfo in DeviceMemoryInfo where mInfo.Name.Contains("(QX)") select mInfo).SingleOrDefault().Size = OutChannelSize;

                    List<ChannelModel> selectedSBChannelList = (from pInfo in this.ProcessDataChannels where pInfo.Type == ChannelType.SB.ToString() && pInfo.IsVisible == true select pInfo).ToList();
                    Int32 sbChannelSize = 0;
                    foreach (var channelInfo in selectedSBChannelList)
                    {
                        sbChannelSize += channelInfo.SizeoftheChannel;
                    }
                    (from mInfo in DeviceMemoryInfo where mInfo.Name.Contains("(SB)") select mInfo).SingleOrDefault().Size = sbChannelSize;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Reacts to edits of top-level parameter models. Only Value and IsDirty changes do any
        /// work; every other property name passes through without effect.
        /// </summary>
        protected void ParameterModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ModbusValue" )
            {
                return;
            }
            if (e.PropertyName == "IsDirty")
            {
                // Scans the whole list, so clearing one parameter's dirty flag leaves the
                // collection dirty while any other entry is still dirty.
                IsParameterCollectionDirty = (ParametersList.Any(p => p.IsDirty == true));
            }
            if (e.PropertyName == "Value")
            {
                ParameterModel senderParameter = (ParameterModel)sender;
                if (senderParameter == null)
                {
                    return;
                }
                if (ProjectParameters == null)
                {
                    ProjectParameters = new List<Parameter>();
                }
                // ProjectParameters holds only values that differ from their defaults. A changed
                // parameter not yet present is added with its new value written into the
                // underlying Parameter; one already present is updated, or removed once it is back
                // at default.
                if (!ProjectParameters.Any(p => p.Number == senderParameter.Number))
                {
                    if (senderParameter.IsDefaultValueChanged)
                    {
                        senderParameter.Parameter.Value = senderParameter.Value;
                        ProjectParameters.Add(senderParameter.Parameter);
                    }
                }
                else
                {
                    Parameter projectParameter = ProjectParameters?.SingleOrDefault(p => p.Number == senderParameter.Number);
                    if (projectParameter == null)
                    {
                        return;
                    }
                    if (senderParameter.IsDefaultValueChanged)
                    {
                        if (projectParameter.Value != senderParameter.Value)
                            projectParameter.Value = senderParameter.Value;
                    }
                    else
                    {
                        ProjectParameters.Remove(projectParameter);
                    }
                }
                // For this event kind a changed parameter is queued or its queued value refreshed;
                // a value put back to default stays queued.
                if (senderParameter.DownloadEvent == ParameterEvent.DownLoad)
                {
                   
                    if (DownloadableParameters == null)
                    {
                        DownloadableParameters = new List<ParameterModel>();
                    }
                    if (!DownloadableParameters.Any(p => p.Number == senderParameter.Number))
                    {
                        if (senderParameter.IsDefaultValueChanged)
                        {
                            DownloadableParameters.Add(senderParameter);
                        }
                    }
                    else
                    {
                        ParameterModel parameter = DownloadableParameters?.SingleOrDefault(p => p.Number == senderParameter.Number);
                        if (parameter == null)
                        {
                            return;
                        }
                        if (parameter.Value != senderParameter.Value)
                            parameter.Value = senderParameter.Value;
                    }
                }
                // For this event kind a changed parameter is queued, or its queued value
                // refreshed, and is removed from the queue once it returns to default.
                if (senderParameter.DownloadEvent == 2)
                {
                    if (DownloadableParameters == null)
                    {
                        DownloadableParameters = new List<ParameterModel>();
                    }
                    if (!DownloadableParameters.Any(p => p.Number == senderParameter.Number))
                    {
                        if (senderParameter.IsDefaultValueChanged)
                        {
                            DownloadableParameters.Add(senderParameter);
                        }
                    }
                    else
                    {
                        if (senderParameter.IsDefaultValueChanged)
                        {
                            ParameterModel parameter = DownloadableParameters?.SingleOrDefault(p => p.Number == senderParameter.Number);
                            if (parameter == null)
                            {
                                return;
                            }
                            if (parameter.Value != senderParameter.Value)
                                parameter.Value = senderParameter.Value;
                        }
                        else
                        {
                            DownloadableParameters.RemoveAll(p => p.Number == senderParameter.Number);
                        }

                    }
                }
                //This test case is needed to handle a scenario where MacId and RouteMode is changed before the ping complete its execution.In such case, Modbus query values are not reset.
                if (senderParameter.Parameter.Group.DefaultText == "Modbus Query")
                {
                    return;
                }
                // Any parameter can be named in another's condition, so each edit re-evaluates
                // every parameter, channel and channel bit.
                foreach (var par in ParametersList)
                {
                    par.IsVisible = CalculateParameterVisibility(par.Parameter);
                }

                foreach (var channel in this.ProcessDataChannels)
                {
                    // Visibility before the update, so a change can be detected for this channel.
                    var beforeCheck = channel.IsVisible;
                    channel.IsVisible = CalculateChannelVisibility(channel.Channel);
                    if (channel.ChannelBits != null)
                    {
                        foreach (var channelbit in channel.ChannelBits)
                        {
                            channelbit.IsVisible = CalculateChannelBitVisibility(channelbit.ChannelBit);
                        }
                    }
                    // Status-byte channels never trigger a size update; any other channel that
                    // turned visible or hidden recomputes all memory sizes, once per such channel.
                    if (channel.Type.ToLower() != ChannelType.SB.ToString().ToLower())
                    {
                        if (beforeCheck != channel.IsVisible)
                        {
                            UpdateDeviceMemoryInfo();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds the parent's value whenever a sub-parameter's bits change. Example: siblings
        /// holding 00001111 and 00110000 OR to 00111111, so the parent's Parameter value becomes
        /// "63".
        /// </summary>
        void subParameterModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ByteValue")
            {
                ParameterModel subParameter = (ParameterModel)sender;
                if (subParameter == null)
                {
                    return;
                }
                // Skips changes made while BuildParametersList is seeding the sub-parameter.
                if (subParameter.IsInitializing)
                {
                    return;
                }
                ParameterModel parameter = subParameter.Parent;
                if (parameter == null)
                {
                    return;
                }
                // Finds every sibling by the parent's Number, including the sub-parameter that
                // changed.
                var subParamters = ParametersList.Where(p => p.Parent != null && p.Parent.Number == parameter.Number).ToArray();
                // BitArray.Or requires equal lengths, so all siblings must use a ByteValue the
                // same length as the sender's or an exception is thrown.
                BitArray result = new BitArray(subParameter.ByteValue.Length);
                for (int i = 0; i < subParamters.Length; i++)
                {
                    result = result.Or(subParamters[i].ByteValue);
                }
                subParameter.Parent.ByteValue = result;
                int[] array = new int[1];
                result.CopyTo(array, 0);
                (ParameterList.Single(p => p.Number == parameter.Number)).Value = array[0].ToString();
            }
        }
        /// <summary>
        /// Evaluates a parameter's visibility conditions against current values in ParametersList;
        /// a null parameter counts as hidden.
        /// </summary>
        public bool CalculateParameterVisibility(Parameter parameter)
        {
            if (parameter == null)
            {
                return false;
            }
            try
            {
                var conditionList = parameter.Visible.Conditions;
                if (conditionList == null || conditionList.Length == 0)
                {
                    // Without conditions the fixed Visible value is used, and a missing value
                    // counts as hidden.
                    return parameter.Visible.Value != null ? parameter.Visible.Value.Value : false;
                }
                bool visibility = false;
                bool visibilityMask = true;
                string previousOperation = null;
                foreach (var condition in conditionList)
                {
                    ParameterModel referedParameter = null;
                    try
                    {
                        // A duplicate Number makes SingleOrDefault throw, which is caught and
                        // treated as hidden.
                        referedParameter = ParametersList.SingleOrDefault(p => p.Number == condition.ParameterNumber);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                    if (referedParameter == null || string.IsNullOrEmpty(referedParameter.Value))
                    {
                        // A condition on a missing or empty parameter hides the item straight
                        // away, whatever the other conditions say.
                        return false;
                    }
                    // Values and operands are compared as integers; text that is not a number
                    // throws and the exception is passed on.
                    int leftTerm = Convert.ToInt32(referedParameter.Value);
                    int rightTerm = Convert.ToInt32(condition.Operand);
                    // Conditions combine strictly left to right with no precedence: each result
                    // joins the running mask through the previous condition's NextOperation.
                    // Example: A EQ 1 with AND, then B GT 5 gives (A == 1) AND (B > 5). An empty
                    // NextOperation makes the next condition replace the mask instead of joining
                    // it.
                    if (string.IsNullOrEmpty(previousOperation))
                    {
                        visibilityMask = CalculateCondition(leftTerm, rightTerm, condition.Operator);
                    }
                    else
                    {
                        visibilityMask = CalculateCondition(visibilityMask, CalculateCondition(leftTerm, rightTerm, condition.Operator), previousOperation);
                    }
                    previousOperation = condition.NextOperation;
                }
                visibility = visibilityMask;
                return visibility;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same left-to-right evaluation as CalculateParameterVisibility, applied to a channel's
        /// conditions; only the no-condition default differs.
        /// </summary>
        bool CalculateChannelVisibility(Channel channel)
        {
            if (channel == null)
            {
                return false;
            }
            try
            {
                var conditionList = channel.Visible?.Conditions;
                if (conditionList == null || conditionList.Length == 0)
                {
                    return true; //ProcessData is visible by default
                }
                bool visibility = false;
                bool visibilityMask = true;
                string previousOperation = null;
                // A missing or empty referenced parameter, or a duplicate Number, hides the
                // channel.
                foreach (var condition in conditionList)
                {
                    ParameterModel referedParameter = null;
                    try
                    {
                        referedParameter = ParametersList.SingleOrDefault(p => p.Number == condition.ParameterNumber);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                    if (referedParameter == null || string.IsNullOrEmpty(referedParameter.Value))
                    {
                        return false;
                    }
                    int leftTerm = Convert.ToInt32(referedParameter.Value);
                    int rightTerm = Convert.ToInt32(condition.Operand);
                    if (string.IsNullOrEmpty(previousOperation))
                    {
                        visibilityMask = CalculateCondition(leftTerm, rightTerm, condition.Operator);
                    }
                    else
                    {
                        visibilityMask = CalculateCondition(visibilityMask, CalculateCondition(leftTerm, rightTerm, condition.Operator), previousOperation);
                    }
                    previousOperation = condition.NextOperation;
                }
                visibility = visibilityMask;
                return visibility;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Same evaluation for a single channel bit; with no conditions the bit is visible.
        /// </summary>
        bool CalculateChannelBitVisibility(ChannelBit channelBit)
        {
            if (channelBit == null)
            {
                return false;
            }
            try
            {
                var conditionList = channelBit.Visible?.Conditions;
                if (conditionList == null || conditionList.Length == 0)
                {
                    return true; //ProcessData is visible by default
                }
                bool visibility = false;
                bool visibilityMask = true;
                string previousOperation = null;
                // A missing or empty referenced parameter, or a duplicate Number, hides the bit.
                foreach (var condition in conditionList)
                {
                    ParameterModel referedParameter = null;
                    try
                    {
                        referedParameter = ParametersList.SingleOrDefault(p => p.Number == condition.ParameterNumber);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                    if (referedParameter == null || string.IsNullOrEmpty(referedParameter.Value))
                    {
                        return false;
                    }
                    int leftTerm = Convert.ToInt32(referedParameter.Value);
                    int rightTerm = Convert.ToInt32(condition.Operand);
                    if (string.IsNullOrEmpty(previousOperation))
                    {
                        visibilityMask = CalculateCondition(leftTerm, rightTerm, condition.Operator);
                    }
                    else
                    {
                        visibilityMask = CalculateCondition(visibilityMask, CalculateCondition(leftTerm, rightTerm, condition.Operator), previousOperation);
                    }
                    previousOperation = condition.NextOperation;
                }
                visibility = visibilityMask;
                return visibility;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Joins two results with "AND" or "OR", matched exactly and case-sensitively; any other
        /// text, or none, gives false.
        /// </summary>
        public bool CalculateCondition(bool leftOperand, bool rightOperand, string operation)
        {
            if (string.IsNullOrEmpty(operation))
            {
                return false;
            }
            bool conditionMask = false;
            switch (operation)
            {
                case "AND":
                    conditionMask = leftOperand && rightOperand;
                    break;
                case "OR":
                    conditionMask = leftOperand || rightOperand;
                    break;
            }
            return conditionMask;
        }
        /// <summary>
        /// Compares two integers with EQ, NE, LT, GT, LTE or GTE, matched exactly; an unknown or
        /// empty operator gives false, which hides the item being checked.
        /// </summary>
        public bool CalculateCondition(int leftOperand, int rightOperand, string operation)
        {
            if (string.IsNullOrEmpty(operation))
            {
                return false;
            }
            bool conditionMask = false;
            switch (operation)
            {
                case "EQ":
                    conditionMask = (leftOperand == rightOperand);
                    break;
                case "NE":
                    conditionMask = (leftOperand != rightOperand);
                    break;
                case "LT":
                    conditionMask = (leftOperand < rightOperand);
                    break;
                case "GT":
                    conditionMask = (leftOperand > rightOperand);
                    break;
                case "LTE":
                    conditionMask = (leftOperand <= rightOperand);
                    break;
                case "GTE":
                    conditionMask = (leftOperand >= rightOperand);
                    break;
            }
            return conditionMask;
        }
        /// <summary>
        /// Backing field; false means the status bytes are counted.
        /// </summary>
        bool sbDisabled = false;
        public bool SBDisabled
        {
            get { return sbDisabled; }
            // Every assignment pushes the flag to all SB channels and resets the SB size, even
            // when the value is unchanged.
            set
            {
                sbDisabled = value;
                RaisePropertyChanged("SBDisabled");
                ProcessDataChannels.Where(c => c.Type.ToLower() == ChannelType.SB.ToString().ToLower()).ToList().ForEach(c => { c.SBDisabled = value; });
                // When disabled the SB total drops to zero; when enabled it is restored from the
                // "Status Bytes (SB)" memory entry, and FirstOrDefault finding no such entry
                // throws.
                if (value)//chkbox checked - no SB
                {
                    if (ModuleChannelSizes != null)
                    {
                        ModuleChannelSizes.SBSize = 0;
                    }
                }
                else//chkbox unChecked - 2 Bytes
                {
                    if (DeviceMemoryInfo != null)
                    {
                        ModuleChannelSizes.SBSize = (DeviceMemoryInfo.FirstOrDefault(s => s.Name.ToLower() == "Status Bytes (SB)".ToLower())).Size;
                    }
                }
            }
        }
        /// <summary>
        /// Recomputes each area's total from visible channels and then packs the visible channels
        /// of each area into consecutive TypeOffsets. Hidden channels are reset to offset 0 first,
        /// so they cannot keep an old slot.
        /// </summary>
        public void ChannelVisible()
        {
            if (ProcessDataChannels != null)
            {
                this.ProcessDataChannels.Where(c => !c.IsVisible).ToList().ForEach(c => { c.TypeOffset = 0; });

                // Type must match the upper-case area name exactly here, while
                // RecalculateChannelSizes ignores case, so a lower-case type is packed but not
                // counted in the total.
                var ixChannelWiseGrandSum = ProcessDataChannels.Where(ch => ch.Type == ChannelType.IX.ToString().ToUpper() && ch.IsVisible).Sum(selected => selected.SizeoftheChannel);
                ModuleChannelSizes.IXSize = ixChannelWiseGrandSum;

                var qxChannelWiseGrandSum = ProcessDataChannels.Where(ch => ch.Type == ChannelType.QX.ToString().ToUpper() && ch.IsVisible).Sum(selected => selected.SizeoftheChannel);
                ModuleChannelSizes.QXSize = qxChannelWiseGrandSum;

                var iwChannelWiseGrandSum = ProcessDataChannels.Where(ch => ch.Type == ChannelType.IW.ToString().ToUpper() && ch.IsVisible).Sum(selected => selected.SizeoftheChannel);
                ModuleChannelSizes.IWSize = iwChannelWiseGrandSum;

                var qwChannelWiseGrandSum = ProcessDataChannels.Where(ch => ch.Type == ChannelType.QW.ToString().ToUpper() && ch.IsVisible).Sum(selected => selected.SizeoftheChannel);
                ModuleChannelSizes.QWSize = qwChannelWiseGrandSum;

                // Status-byte channels count only when visible and not disabled.
                var sbChannelWiseGrandSum = ProcessDataChannels.Where(ch => ch.Type == ChannelType.SB.ToString().ToUpper() && !ch.SBDisabled && ch.IsVisible).Sum(selected => selected.SizeoftheChannel);
                ModuleChannelSizes.SBSize = sbChannelWiseGrandSum;

                // Packing runs after the totals and does not change them; the areas do not affect
                // each other.
                RecalculateChannelSizes(ChannelType.IX);
                RecalculateChannelSizes(ChannelType.QX);
                RecalculateChannelSizes(ChannelType.IW);
                RecalculateChannelSizes(ChannelType.QW);
                RecalculateChannelSizes(ChannelType.SB);
            }
        }
        /// <summary>
        /// Default values for each channel size is set in this method.
        /// </summary>
        protected ModuleChannelSizes GetModuleChannelSizedFromDeviceMemoryInfo(List<DeviceMemoryTypeModel> devicememoryInfo)
        {
            // Builds default totals from the memory entries; a null list gives all zeros.
            try
            {
                ModuleChannelSizes moduleChannelSizes = new ModuleChannelSizes();
                if (devicememoryInfo == null)
                {
                    moduleChannelSizes.IXSize = 0;
                    moduleChannelSizes.QXSize = 0;
                    moduleChannelSizes.IWSize = 0;
                    moduleChannelSizes.QWSize = 0;
                    moduleChannelSizes.SBSize = 0;
                    return moduleChannelSizes;
                }
                // Names are compared ignoring case; other entries are ignored, and a repeated name
                // overwrites the earlier size.
                foreach (var item in devicememoryInfo)
                {
                    if (item.Name.ToLower() == "Input Bit data (IX)".ToLower())
                    {
                        moduleChannelSizes.IXSize = item.Size;
                        continue;
                    }
                    if (item.Name.ToLower() == "Output Bit data (QX)".ToLower())
                    {
                        moduleChannelSizes.QXSize = item.Size;
                        continue;
                    }
                    if (item.Name.ToLower() == "Input word data (IW)".ToLower())
                    {
                        moduleChannelSizes.IWSize = item.Size;
                        continue;
                    }
                    if (item.Name.ToLower() == "Output word data (QW)".ToLower())
                    {
                        moduleChannelSizes.QWSize = item.Size;
                        continue;
                    }

                    if (item.Name.ToLower() == "Status Bytes (SB)".ToLower())
                    {
                        // Reads the current SBDisabled flag, so it should be set before this runs
                        // for the SB total to agree with it.
                        if(SBDisabled)
                        {
                            moduleChannelSizes.SBSize = 0;
                        }
                        else
                        {
                            moduleChannelSizes.SBSize = item.Size;
                        }
                        
                        continue;
                    }
                }
                return moduleChannelSizes;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Gives each visible channel of one area a TypeOffset equal to the sum of the visible
        /// channel sizes before it, in list order. Example: sizes 4, 2 and 6 get offsets 0, 4 and
        /// 6.
        /// </summary>
        private void RecalculateChannelSizes(ChannelType channelType)
        {
            int offsetValue = 0;
            this.ProcessDataChannels.Where(c => c.Type.ToUpper() == channelType.ToString().ToUpper() && c.IsVisible).ToList().ForEach(c =>
            {
                c.TypeOffset = offsetValue;
                offsetValue = offsetValue + c.SizeoftheChannel;
            });
        }
        /// <summary>
        /// Sizes the input and output channels of one port from the port's data-length parameters,
        /// places them at the running offsets and moves those offsets on, so successive calls for
        /// other ports stack their channels one after another.
        /// </summary>
        public void SlaveAddressToParameter(List<ParameterModel> param, byte portNo/*Port No : For Port Power is 4 else 1*/, ref int iwOffset, ref int qwOffset
            /*Uninterrupted chain of address- for Gateway/RTK Module*/, List<KeyValuePair<AddressMappingMemoryType, int>> slaveAddressConsumed = null)
        {
            ParameterModel parameter = null;
            try
            {
                parameter = (param.Where(pInfo => pInfo.Name == "Process I/P data length")).FirstOrDefault();
                if (parameter != null)//Process IP Data Length
                {
                    // When consumed sizes are supplied, they replace the parameter's value; with
                    // no IW entry the default pair gives 0.
                    if (slaveAddressConsumed != null)
                    {
                        var key = slaveAddressConsumed.Where(pInfo => pInfo.Key == AddressMappingMemoryType.IW).FirstOrDefault();
                        parameter.Value = key.Value.ToString();
                    }
                    ChannelModel CMChannel = ProcessDataChannels?.Where(pInfo => pInfo.Name == "PORT" + portNo && pInfo.Type == AddressMappingMemoryType.IW.ToString()).FirstOrDefault();
                    // The channel is named "PORT" plus the port number with no space. An empty
                    // value gives size 0, and a value above 255 or not a number throws from
                    // Convert.ToByte.
                    CMChannel.SizeoftheChannel = (parameter?.Value == string.Empty) ? Convert.ToByte(0) : Convert.ToByte(parameter?.Value);
                    // The channel starts at the current offset, and the offset then moves on by
                    // the size rounded up to an even count. Example: iwOffset 4 and size 3 give
                    // TypeOffset 4 and a new iwOffset of 8.
                    CMChannel.TypeOffset = iwOffset;
                    if (CMChannel.SizeoftheChannel % 2 == 0)//odd number of bytes should be padded..
                    {
                        iwOffset = iwOffset + CMChannel.SizeoftheChannel;
                    }
                    else
                    {
                        Int32 temp = iwOffset + CMChannel.SizeoftheChannel + 1;//padding one more byte so that address will be in 16-bit address boundray
                        // The running offset itself must stay at 255 or below, or Convert.ToByte
                        // throws.
                        iwOffset = Convert.ToByte(temp);
                    }
                    // Rebuilds the channel bits as one entry per byte, dropping any bits the
                    // channel held before.
                    CreateChannelBitsForSlave(CMChannel, CMChannel.SizeoftheChannel, portNo);
                }
                // Same steps for the output side, using qwOffset and the QW channel of the same
                // port.
                parameter = (param.Where(pInfo => pInfo.Name == "Process O/P data length")).FirstOrDefault();
                if (parameter != null)
                {
                    if (slaveAddressConsumed != null)
                    {
                        var key = slaveAddressConsumed.Where(pInfo => pInfo.Key == AddressMappingMemoryType.QW).FirstOrDefault();
                        parameter.Value = key.Value.ToString();
                    }
                    ChannelModel CMChannel = ProcessDataChannels?.Where(pInfo => pInfo.Name == "PORT" + portNo && pInfo.Type == AddressMappingMemoryType.QW.ToString()).FirstOrDefault();
                    CMChannel.SizeoftheChannel = (parameter?.Value == string.Empty) ? Convert.ToByte(0) : Convert.ToByte(parameter?.Value);
                    CMChannel.TypeOffset = qwOffset;
                    if (CMChannel.SizeoftheChannel % 2 == 0)//padding byte should be added if given channel is odd-byte wise..
                    {
                        qwOffset = qwOffset + CMChannel.SizeoftheChannel;
                    }
                    else
                    {
                        Int32 temp = qwOffset + CMChannel.SizeoftheChannel + 1;//padding one more byte so that address will be in 16-bit address boundray
                        qwOffset = Convert.ToByte(temp);
                    }
                    CreateChannelBitsForSlave(CMChannel, CMChannel.SizeoftheChannel, portNo);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Replaces the channel's bits with one visible BYTE entry per byte, labelled with the port
        /// and byte index. Example: size 3 on port 2 gives "PORT 2 Byte 0" to "PORT 2 Byte 2"; size
        /// 0 gives an empty array.
        /// </summary>
        public void CreateChannelBitsForSlave(ChannelModel paramChannel, Int32 sizeOfChannel, byte portNo)
        {
            ChannelBit channelBit = null;
            ChannelBitModel[] ParameterChBit = null;
            try
            {
                ParameterChBit = new ChannelBitModel[sizeOfChannel];
                for (int k = 0; k < sizeOfChannel; k++)
                {
                    channelBit = new ChannelBit();//Weird!! ChannelBit properties are lowercase
                    channelBit.text = "PORT " + portNo.ToString() + " Byte " + k.ToString();
                    channelBit.DataType = "BYTE";
                    ParameterChBit[k] = new ChannelBitModel(channelBit, paramChannel);
                    ParameterChBit[k].IsVisible = true; //These Channel Bits are handled as Bytes.
                }
                paramChannel.ChannelBits = ParameterChBit;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Clears a port's device details and its process-data channels. Every named parameter and
        /// both port channels must exist, since each lookup is used directly; a missing one throws
        /// and leaves the later ones uncleared.
        /// </summary>
        public void ClearParameterAndChannelAddress(List<ParameterModel> param, byte portNo)
        {
            try
            {
                ((param.Where(pInfo => pInfo.Name.ToLower() == "Vendor ID".ToLower())).FirstOrDefault()).Value = string.Empty;
                ((param.Where(pInfo => pInfo.Name.ToLower() == "Device ID".ToLower())).FirstOrDefault()).Value = string.Empty;
                ((param.Where(pInfo => pInfo.Name.ToLower() == "IODD Version".ToLower())).FirstOrDefault()).Value = string.Empty;
                ((param.Where(pInfo => pInfo.Name.ToLower() == "IO Link Version".ToLower())).FirstOrDefault()).Value = string.Empty;
                ((param.Where(pInfo => pInfo.Name.ToLower() == "Operating Mode".ToLower())).FirstOrDefault()).Value = string.Empty;
                ((param.Where(pInfo => pInfo.Name.ToLower() == "Data Storage Mode".ToLower())).FirstOrDefault()).Value = string.Empty;
                ((param.Where(pInfo => pInfo.Name.ToLower() == "Cycle Time".ToLower())).FirstOrDefault()).Value = string.Empty;
                ((param.Where(pInfo => pInfo.Name.ToLower() == "Inspection level".ToLower())).FirstOrDefault()).Value = string.Empty;
                ((param.Where(pInfo => pInfo.Name.ToLower() == "Process I/P data length".ToLower())).FirstOrDefault()).Value = string.Empty;
                ((param.Where(pInfo => pInfo.Name.ToLower() == "Process O/P data length".ToLower())).FirstOrDefault()).Value = string.Empty;
                ((param.Where(pInfo => pInfo.Name.ToLower() == ("PORT " + portNo.ToString() + " PQI Bit").ToLower())).FirstOrDefault()).Value = "0";
                ((param.Where(pInfo => pInfo.Name.ToLower() == ("PORT " + portNo.ToString() + " OE Bit").ToLower())).FirstOrDefault()).Value = "0";

                // Both port channels lose their size, offset, bits and address, so the next
                // ChannelVisible or CalculateLocalAddresses call treats them as empty.
                ChannelModel CMChannel = ProcessDataChannels?.Where(pInfo => pInfo.Name == "PORT" + portNo && pInfo.Type == AddressMappingMemoryType.IW.ToString()).FirstOrDefault();
                CMChannel.SizeoftheChannel = 0;
                CMChannel.TypeOffset = 0;
                CMChannel.ChannelBits = null;
                CMChannel.LocalAddress = 0;
                CMChannel.LocalAddressDisplay = string.Empty;

                CMChannel = ProcessDataChannels?.Where(pInfo => pInfo.Name == "PORT" + portNo && pInfo.Type == AddressMappingMemoryType.QW.ToString()).FirstOrDefault();
                CMChannel.SizeoftheChannel = 0;
                CMChannel.TypeOffset = 0;
                CMChannel.ChannelBits = null;
                CMChannel.LocalAddress = 0;
                CMChannel.LocalAddressDisplay = string.Empty;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Replaces the channel's bits with one visible WORD entry per 16 bits of a channel
        /// measured in bytes, labelled with the memory type and word index.
        /// </summary>
        public void CreateChannelBitsForModbusQueries(ChannelModel paramChannel, Int32 sizeOfChannel, String memoryType)
        {
            ChannelBit channelBit = null;
            ChannelBitModel[] ParameterChBit = null;
            try
            {
                // Integer division drops a trailing odd byte. Example: 7 bytes give 3 word
                // entries.
                sizeOfChannel /= 2;//For Modbus-Queries(Also for MODBUS), Channel Bits should be presented in terms of WORD-size.i.e., for every 16-bits,there should a channel bit(channel size in is in terms of bytes)
                ParameterChBit = new ChannelBitModel[sizeOfChannel];
                for (int k = 0; k < sizeOfChannel; k++)
                {
                    channelBit = new ChannelBit(); //Weird!! ChannelBit properties are lowercase
                    
                    // The label starts with the Queries resource text, followed by the memory type
                    // and the word index.
                    channelBit.text = IXRIFEN.MIO.DataControl.Properties.Resources.Queries + memoryType + " WORD " + k.ToString();

                    channelBit.DataType = "WORD";

                    // Only channels of INT type give their words a range editor, bounded to the
                    // values of one unsigned 16-bit word.
                    if (paramChannel.DataType == DataType.INT.ToString())
                    {
                        channelBit.EditMethod = new EditMethod { Type = "Range", Options = null, Rule = new Rule { Min = 0, Max = 65535 } };
                    }
                    ParameterChBit[k] = new ChannelBitModel(channelBit, paramChannel);
                    ParameterChBit[k].IsVisible = true;
                }
                paramChannel.ChannelBits = ParameterChBit;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
