/*
 * Wraps a device Channel as a bindable view model: channel-backed properties read or write a
 * cloned Channel, while live values, addresses, masks and force state sit in local fields, many of
 * them raising RaisePropertyChanged. Setting ActualValue or FieldBusValue also fills matching hex
 * and binary strings formatted by DataType. Setting ForcedValue compares it with
 * OriginalForceValue to pick ForceValueState and, for bit-splittable channels outside
 * initialization, spreads the value over the ChannelBitModel array, one element per bit.
 * CalculateChannelBitsActualValues does the same for the actual value, and ClearForceValue resets
 * forcing for input and special-block channels. CalculateMinMaxLimits returns early on an empty
 * DataType, but the other DataType switches call ToLower on it directly and need it set.
 */
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.Infrastructure;
using GalaSoft.MvvmLight;
using System;
using System.Collections;
using System.Linq;

namespace IXRIFEN.MIO.DataControl.Models
{ 
    public class ChannelModel : ObservableObject
    {
        #region Variable Declaration

        /// <summary>
        /// The wrapped channel object; Name, Type, DataType, TypeOffset and the other
        /// channel-backed properties read and write it.
        /// </summary>
        private Channel channel;
        private string onlineValue;
        private int mask;        
        private string actualValue;        
        /// <summary>
        /// Backing value for ForcedValue; SetForceValue writes here directly and skips the setter's
        /// state and bit handling.
        /// </summary>
        private double? forcedValue;        
        private int channelBitOffset;
        private int channelWordOffset;
        /// <summary>
        /// One ChannelBitModel per bit; index i carries bit i of the channel value, with index 0
        /// the least significant bit.
        /// </summary>
        private ChannelBitModel[] channelBits;
        private WriteValueState forceValueState;
        private bool sbDisabled;
        private string fieldBusValue;

        /// <summary>
        /// Set to -1 when a force value is spread over the bits and to 0 when the force is cleared.
        /// </summary>
        private int pendingMask;
        private bool isVisible;

        private string masterAddress;
        private string fieldBusAddress;
        private string actualValueHex;
        private string actualValueBin;
        private bool isNoForce;
        private string fieldBusValueHex;
        private string fieldBusValueBin;
        #endregion

        #region Constructor

        public ChannelModel(bool isBitSplittable)
        {
            // A blank Channel is created first because the BitSplitableChannel setter on the next
            // line writes into it.
            channel = new Channel();
            BitSplitableChannel = isBitSplittable;
            OriginalForceValue = null;
        }

        public ChannelModel(Channel channel)
        {
            // Works on the object returned by channel.Clone(); all later reads and writes go to
            // that object, not to the argument.
            this.channel = (Channel)channel.Clone();

            // TypeOffset is reassigned through its setter so its change notification fires;
            // SizeoftheChannel is a separate auto property and has to be copied here to hold the
            // channel's size.
            this.TypeOffset = this.channel.TypeOffset;
            this.SizeoftheChannel = this.channel.SizeoftheChannel;
            // Bit models are built only for bit-splittable channels that carry bit definitions;
            // otherwise ChannelBits stays null.
            if (this.channel.BitSplitableChannel == true)
            {
                if (this.channel.ChannelBits != null)
                {
                    // Each bit model gets this model as its parent, and the array keeps the
                    // channel's own order, which CalculateChannelBits relies on when it writes bit
                    // i into ChannelBits[i].
                    ChannelBits = this.channel.ChannelBits.Select(cb => new ChannelBitModel(cb, this)).ToArray();
                }
            }

            // Limits come from the cloned channel's DataType, so this call has to follow the
            // clone; with an empty DataType MinValue and MaxValue stay 0.
            CalculateMinMaxLimits();
            OriginalForceValue = null;
            // A new model starts with no force, matching the null forcedValue field.
            IsNoForce = true;
        }
        #endregion

        #region Properties Declaration

        public Channel Channel
        {
            get
            {
                return this.channel;
            }
        }

        /// <summary>
        /// The event to determine conditionally parameter should be changed or not
        /// </summary>
        public Func<ParameterModel, bool> CanValueChange { get; set; }
        /// <summary>
        /// Baseline that the ForcedValue setter compares against to choose ForceValueState;
        /// ClearForceValue sets it back to null for input and special-block channels.
        /// </summary>
        public double? OriginalForceValue { get; set; }

        /// <summary>
        /// When a new ForcedValue equals OriginalForceValue, true gives SameAsDevice and false
        /// gives NotSet; ClearForceValue resets it to false.
        /// </summary>
        public bool ForceValueDetectedOnHeader { get; set; }
        /// <summary>
        /// Get Name
        /// </summary>
        public string Name
        {
            get
            {
                return this.channel?.Name.text;
            }
        }

        public string Group
        {
            get 
            { 
                return this.channel?.Group.text; 
            }
        }

        /// <summary>
        /// Get Id
        /// </summary>
        public int Id
        {
            get
            {
                // Convert.ToInt32 turns a null channel or null Id into 0.
                return Convert.ToInt32(this.channel?.Id);
            }
        }
        /// <summary>
        /// Get / Set Type
        /// </summary>
        public string Type
        {
            get
            {
                return this.channel?.Type;
            }
            set
            {
                this.channel.Type = value;
                this.RaisePropertyChanged("Type");
            }
        }
        /// <summary>
        /// Get Direction
        /// </summary>
        public int Direction
        {
            get
            {
                // A null channel or Direction gives 0, the same as Id.
                return Convert.ToInt32(this.channel?.Direction);
            }
        }
        /// <summary>
        /// Get/Set Type offset value
        /// </summary>
        public int TypeOffset
        {
            get
            {
                return Convert.ToByte(this.channel?.TypeOffset);
            }
            set
            {
                this.channel.TypeOffset = value;
                this.RaisePropertyChanged("TypeOffset");
            }
        }
        /// <summary>
        /// Get / Set DataType
        /// </summary>
        public string DataType
        {
            get
            {
                return this.channel?.DataType;
            }
            set
            {
                // DataType drives limits, hex and binary text and bit width, but MinValue and
                // MaxValue are not recalculated here; they are set once in the Channel
                // constructor.
                this.channel.DataType = value;
                this.RaisePropertyChanged("DataType");
            }
        }
        /// <summary>
        /// Get / Set the size of the Channel
        /// </summary>
        public int SizeoftheChannel { get; set; }
        /// <summary>
        /// Get OnlineEditAllowed
        /// </summary>
        public bool OnlineEditAllowed
        {
            get
            {
                // Convert.ToBoolean maps a null channel or flag to false.
                return Convert.ToBoolean(this.channel?.OnlineEditAllowed);
            }
        }
        /// <summary>
        /// Get / Set BitSplitableChannel
        /// </summary>
        public bool BitSplitableChannel
        {
            get
            {
                // False for a null channel or flag, which also turns off all bit handling in
                // ForcedValue and ClearForceValue.
                return Convert.ToBoolean(this.channel?.BitSplitableChannel);
            }
            set
            {
                this.channel.BitSplitableChannel = value;
                RaisePropertyChanged("BitSplitableChannel");
            }
        }
        /// <summary>
        /// Get / Set local address display
        /// </summary>
        public string LocalAddressDisplay { get; set; }

        public string MasterAddress
        {
            get
            {
                return this.masterAddress;
            }
            set
            {
                this.masterAddress = value;
                this.RaisePropertyChanged("MasterAddress");
            }
        }
        public string FieldBusAddress
        {
            get
            {
                return this.fieldBusAddress;
            }
            set
            {
                this.fieldBusAddress = value;
                this.RaisePropertyChanged("FieldBusAddress");
            }
        }
        /// <summary>
        /// Get / Set Local Address
        /// </summary>
        public int LocalAddress { get; set; }
        /// <summary>
        /// Get / Set Channel Force Value Bytes
        /// </summary>
        public byte[] ForceValueBytes { get; set; }
        /// <summary>
        /// Get / Set Channel CompleteAddress
        /// </summary>
        public double? CompleteAddress { get; set; }
        /// <summary>
        /// Get / Set Channel MajorAddress
        /// </summary>
        public int? MajorAddress { get; set; }
        /// <summary>
        /// Get / Set Channel MinorAddress
        /// </summary>
        public int? MinorAddress { get; set; }
        /// <summary>
        /// Get / Set OnlineValue
        /// </summary>
        public string OnlineValue
        {
            get
            {
                return this.onlineValue;
            }
            set
            {
                this.onlineValue = value;
                RaisePropertyChanged("OnlineValue");
            }
        }
        /// <summary>
        /// Get / Set actual value
        /// // get/set the hex  and binary value of the channel
        /// </summary>
        public string ActualValue
        {
            get
            {
                return this.actualValue;
            }
            set
            {
                this.actualValue = value;
                // Hex and binary text are refreshed before the ActualValue notification, so
                // listeners see all three in step; text that does not parse for the DataType
                // leaves both null.
                ActualValueHex = SetHexValues(value);
                ActualValueBin = SetBinaryValues(value);
                RaisePropertyChanged("ActualValue");
            }
        }
        public string ActualValueHex
        {
            get
            {
                return this.actualValueHex;
            }
            set
            {
                this.actualValueHex = value;
                RaisePropertyChanged("ActualValueHex");
            }
        }
        public string ActualValueBin
        {
            get
            {
                return this.actualValueBin;
            }
            set
            {
                this.actualValueBin = value;
                RaisePropertyChanged("ActualValueBin");
            }
        }

        /// <summary>
        /// Get / Set channel mask.
        /// </summary>
        public int Mask
        {
            get
            {
                return this.mask;
            }
            set
            {
                this.mask = value;
                RaisePropertyChanged("Mask");
            }
        }

        public int PendingMask
        {
            get
            {
                return this.pendingMask;
            }
            set
            {
                this.pendingMask = value;
                RaisePropertyChanged("PendingMask");
            }
        }
        /// <summary>
        /// Get / Set MaskBits
        /// </summary>
        public BitArray MaskBits { get; set; }

        public BitArray WrittenMaskBits { get; set; }

        /// <summary>
        /// Get / Set initilalizing
        /// </summary>
        public bool Initilalizing { get; set; }
        /// <summary>
        /// Get / Set ForcedValue
        /// </summary>
        public double? ForcedValue
        {
            get
            {
                return this.forcedValue;
            }
            set
            {
                // Nullable comparison, so null equals null. Example: with a baseline of 5, setting
                // 5 gives SameAsDevice if a force was detected on the header and NotSet if not,
                // while setting 6 gives Modified.
                if (OriginalForceValue == value)
                {
                    if (ForceValueDetectedOnHeader) 
                        ForceValueState = WriteValueState.SameAsDevice;               
                    else
                        ForceValueState = WriteValueState.NotSet;
                }
                else
                {
                    ForceValueState = WriteValueState.Modified;
                }


                this.forcedValue = value;

                // Bits are recomputed only for bit-splittable channels and not while Initilalizing
                // is true; during initialization ChannelBits keep whatever values they were given.
                if (BitSplitableChannel == true && !this.Initilalizing)
                {
                    CalculateChannelBits(value);
                }

                // IsNoForce follows the stored value, so setting null turns it true.
                this.IsNoForce = forcedValue == null;
                this.RaisePropertyChanged("ForcedValue");
                
            }
        }


        public bool IsNoForce
        {
            get
            {
                return this.isNoForce;
            }
            set
            {
                this.isNoForce = value;
                RaisePropertyChanged("IsNoForce");
            }
        }
        /// <summary>
        /// Get / Set ParentValueChaningFlag
        /// </summary>
        public bool ParentValueChaningFlag { get; set; }
        /// <summary>
        /// Get / Set ChildValueChangingFlag
        /// </summary>
        public bool ChildValueChangingFlag { get; set; }
        /// <summary>
        /// Get / Set ChannelBits
        /// </summary>
        public ChannelBitModel[] ChannelBits
        {
            get
            {
                return channelBits;
            }
            set
            {
                channelBits = value;
                this.RaisePropertyChanged("ChannelBits");
            }
        }
        /// <summary>
        /// Get / Set ChannelBitOffset
        /// </summary>
        public int ChannelBitOffset
        {
            get
            {
                return channelBitOffset;
            }
            set
            {
                this.channelBitOffset = value;
                RaisePropertyChanged("ChannelBitOffset");
            }
        }
        /// <summary>
        /// Get EditMethod
        /// </summary>
        public EditMethod EditMethod
        {
            get
            {
                return this.channel?.EditMethod;
            }
        }
        /// <summary>
        /// Get / Set ChannelWordOffset
        /// </summary>
        public int ChannelWordOffset
        {
            get
            {
                return channelWordOffset;
            }
            set
            {
                channelWordOffset = value;
                this.RaisePropertyChanged("ChannelWordOffset");
            }
        }

        public bool SBDisabled
        {
            get
            {
                return this.sbDisabled;
            }
            set
            {
                this.sbDisabled = value;
                RaisePropertyChanged("SBDisabled");
            }
        }
        /// <summary>
        /// Get / Set ForceValueState
        /// </summary>
        public WriteValueState ForceValueState
        {
            get
            {
                return forceValueState;
            }
            set
            {
                forceValueState = value;
                RaisePropertyChanged("ForceValueState");
            }
        }

        public string FieldBusValue
        {
            get
            {
                return this.fieldBusValue;
            }
            set
            {
                this.fieldBusValue = value;
                // Same derivation as ActualValue: both formatted strings are rebuilt before
                // FieldBusValue is announced and are null when the text does not parse for the
                // DataType.
                this.FieldBusValueHex = SetHexValues(value);
                this.FieldBusValueBin = SetBinaryValues(value);
                RaisePropertyChanged("FieldBusValue");
            }
        }
        public string FieldBusValueHex
        {
            get
            {
                return this.fieldBusValueHex;
            }
            set
            {
                this.fieldBusValueHex = value;
                RaisePropertyChanged("FieldBusValueHex");
            }
        }
        public string FieldBusValueBin
        {
            get
            {
                return this.fieldBusValueBin;
            }
            set
            {
                this.fieldBusValueBin = value;
                RaisePropertyChanged("FieldBusValueBin");
            }
        }

        public int WrittenMask { get; set; }
        /// <summary>
        /// Get / Set Min Value
        /// </summary>
        public long MinValue
        {
            get;
            set;
        }
        /// <summary>
        /// Get / Set Max Value
        /// </summary>
        public long MaxValue
        {
            get;
            set;
        }
        /// <summary>
        /// Get Hex format
        /// </summary>
        public string HexFormat
        {
            get
            {
                // Returns a .NET numeric format string with 2, 4 or 8 uppercase hex digits by
                // DataType; for example, 255 formatted as a word with X4 gives 00FF. Unlisted
                // types get plain X, with no padding.
                string format = null;
                switch (DataType.ToLower())
                {
                    case "byte":
                        format = "X2";
                        break;
                    case "word":
                        format = "X4";
                        break;
                    case "dword":
                        format = "X8";
                        break;
                    case "int":
                        format = "X4";
                        break;
                    case "dint":
                        format = "X8";
                        break;
                    default:
                        format = "X";
                        break;
                }
                return format;
            }
        }


        public bool IsVisible
        {
            get { return this.isVisible; }
            set
            {
                this.isVisible = value;
                RaisePropertyChanged("IsVisible");
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// This methodis to Calculate the bits of actual value
        /// </summary>
        public void CalculateChannelBitsActualValues(bool setOriginalValue = true)
        {
            try
            {
                // A null or empty ActualValue counts as 0, so every bit reports 0.
                int val = 0;
                if (string.IsNullOrEmpty(ActualValue))
                {
                    val = 0;
                }
                else
                {
                    // Throws FormatException on non-numeric text and OverflowException beyond
                    // Int64; the low 32 bits are kept so dword values above Int32 keep their bits.
                    val = unchecked((int)Convert.ToInt64(ActualValue));
                }


                // Byte width per DataType; dint and unlisted types fall back to one byte, so only
                // their low 8 bits reach ChannelBits.
                int byteLength = 0;
                switch (DataType.ToLower())
                {
                    case "byte":
                        byteLength = 1;
                        break;
                    case "word":
                    case "int":
                        byteLength = 2;
                        break;
                    case "dword":
                        byteLength = 4;
                        break;
                    default:
                        byteLength = 1;
                        break;
                }

                // BuildByteArray trims or pads BitConverter's four bytes to byteLength, and
                // BitArray index 0 is bit 0 of the first byte. Example on a little-endian machine:
                // word 258 gives bytes 02 01, so bits 1 and 8 are 1 and the other 14 are 0.
                var valueBits = new BitArray(BuildByteArray(val, byteLength));

                // Needs one ChannelBits entry per bit, 8 × byteLength in all; with
                // setOriginalValue false only each bit's displayed ActualValue changes and its
                // OriginalForceValue baseline is kept.
                for (int i = 0; i < valueBits.Length; i++)
                {
                    int valueBit = valueBits[i] ? 1 : 0;
                    if (setOriginalValue)
                        ChannelBits[i].OriginalForceValue = valueBit;   
                    ChannelBits[i].ActualValue = valueBit.ToString();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// This method clears the Forced Value from the Channel model
        /// </summary>
        public void ClearForceValue()
        {
            try
            {
                // Only input and special-block channels are cleared, matched case-insensitively
                // against the enum names; for any other Type the method changes nothing.
                if (Type.ToLower() == ChannelType.Input.ToString().ToLower() || Type.ToLower() == ChannelType.SpecialBlock.ToString().ToLower())
                {
                    // Bit-splittable channels clear every bit model; null entries are skipped.
                    if (BitSplitableChannel == true && ChannelBits != null)
                    {
                        if (Type.ToLower() == ChannelType.Input.ToString().ToLower() || Type.ToLower() == ChannelType.SpecialBlock.ToString().ToLower())
                        {
                            foreach (var cb in ChannelBits)
                            {
                                cb?.ClearForceValue();
                            }
                        }
                    }
                    else
                    {
                        // Non-splittable channels clear their bits only for ARRAY_OF_WORD,
                        // compared case-sensitively with the enum name.
                        if (DataType == ChannelAndParameterDataType.ARRAY_OF_WORD.ToString() && ChannelBits != null)
                        {
                            foreach (var cb in ChannelBits)
                            {
                                cb?.ClearForceValue();
                            }
                        }
                    }
                    // Goes through the ForcedValue setter, so IsNoForce becomes true and a
                    // bit-splittable channel outside initialization sets each bit to No Force and
                    // PendingMask to 0.
                    ForcedValue = null;
                    if (Type.ToLower() == ChannelType.SpecialBlock.ToString().ToLower())
                    {
                        OriginalForceValue = null;
                    }
                    else if (Type.ToLower() == ChannelType.Input.ToString().ToLower())
                    {
                        OriginalForceValue = null;
                    }

                    // Comes after the ForcedValue setter, which picked a state by comparing with
                    // the old baseline; this overrides that pick, so a cleared channel ends as
                    // NotSet.
                    ForceValueState = WriteValueState.NotSet;
                    ForceValueDetectedOnHeader = false;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the backing field only: ForceValueState, ChannelBits and IsNoForce stay unchanged
        /// and no PropertyChanged is raised, so bound views do not refresh.
        /// </summary>
        public void SetForceValue(int? value)
        { 
            this.forcedValue = (value == null ? null : (double?)(value));
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// This method gets the Min and Max Values of Channel according to datatype
        /// </summary>
        private void CalculateMinMaxLimits()
        {
            // An empty DataType leaves MinValue and MaxValue unchanged; otherwise names are
            // matched case-insensitively.
            if (string.IsNullOrEmpty(DataType))
                return;
            try
            {
                switch (DataType.ToLower())
                {
                    case "byte":
                        MinValue = 0x00;
                        MaxValue = 0xFF;
                        break;
                    case "word":
                        MinValue = 0x00;
                        MaxValue = 0xFFFF;
                        break;
                    case "dword":
                        MinValue = 0x00;
                        // 0xFFFFFFFF fits in the long MaxValue, so dword keeps its full unsigned
                        // range.
                        MaxValue = 0xFFFFFFFF;
                        break;
                    case "int":
                        MinValue = -32768;
                        MaxValue = 32767;
                        break;
                    case "dint":
                        MinValue = Int32.MinValue;
                        MaxValue = Int32.MaxValue;
                        break;
                    case "array_of_word":
                        MinValue = Int32.MinValue;
                        MaxValue = Int32.MaxValue;
                        break;
                    // Unlisted types get a range of 0 to 0.
                    default:
                        MinValue = 0x00;
                        MaxValue = 0x00;
                        break;
                }
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// This method gets the Bytes
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="noOfBytesAllowed"></param>
        /// <returns></returns>
        private byte[] BuildByteArray(int fieldName, int noOfBytesAllowed)
        {
            byte[] arrBytes;
            int noOfBytes;
            try
            {
                // BitConverter.GetBytes(int) returns four bytes in machine order, so padding
                // happens only when more than four bytes are requested (zeros are added at the
                // end), and trimming keeps the first noOfBytesAllowed bytes. Example on a
                // little-endian machine: 0x1234 with 2 bytes gives 34 12, and with 1 byte gives
                // 34.
                arrBytes = BitConverter.GetBytes(fieldName);
                noOfBytes = arrBytes.Length;
                if (noOfBytes != noOfBytesAllowed)
                {
                    if (noOfBytes < noOfBytesAllowed)
                    {
                        byte[] temp = new byte[noOfBytesAllowed];
                        arrBytes.CopyTo(temp, 0);
                        return temp;
                    }
                    else
                    {
                        byte[] bArray = new byte[noOfBytesAllowed];
                        Array.Copy(arrBytes, bArray, noOfBytesAllowed);
                        return bArray;
                    }
                }
                return arrBytes;
            }
            catch (Exception)
            {
                throw;
            }
        }



        /// <summary>
        /// This methos calculates the bits of the channel depends upon the force value
        /// </summary>
        /// <param name="forcedValue"></param>
        private void CalculateChannelBits(double? forcedValue)
        {
            // Returns at once while ChildValueChangingFlag is set, leaving the bits as they are;
            // ParentValueChaningFlag is true while the bits are written below and is cleared at
            // the end.
            if (ChildValueChangingFlag)
                return;

            ParentValueChaningFlag = true;
            if (forcedValue != null)
            {
                // The value is cast to long, which drops any fraction, and split into 64 bits;
                // ChannelBits[i] takes bit i. Example: 5 sets bits 0 and 2 to Force to TRUE with
                // PendingMask 1, and the rest to Force to FALSE with PendingMask 0.
                var valueBits = new BitArray(BitConverter.GetBytes((long)forcedValue.Value));

                if (ChannelBits == null || ChannelBits.Length == 0)
                    return;
                for (int i = 0; i < ChannelBits.Length; i++)
                {
                    ChannelBits[i].ForcedValue = Convert.ToDouble(valueBits[i]);
                    ChannelBits[i].SelectedForceOption =( valueBits[i]?"Force to TRUE":"Force to FALSE");
                    ChannelBits[i].PendingMask = Convert.ToInt32(valueBits[i]);
                }
                
                // -1 has all 32 bits set.
                PendingMask = -1;
            }
            else
            {
                if (ChannelBits == null || ChannelBits.Length == 0)
                    return;

                for (int i = 0; i < ChannelBits.Length; i++)
                {
                    ChannelBits[i].ForcedValue = 0;
                    ChannelBits[i].SelectedForceOption = "No Force";
                    ChannelBits[i].PendingMask = 0;
                }

                // A null force sets every bit to No Force and clears both the bit masks and the
                // parent mask.
                PendingMask = 0;

            }
            ParentValueChaningFlag = false;
        }

        /// <summary>
        /// This method gets the length of the Hexadecimal Padding
        /// </summary>
        /// <returns></returns>
        private int GetPaddingLengthHex()
        {
            // Maps DataType to a byte count: 1 for byte, 2 for word and int, 4 for dword and 1 for
            // anything else.
            int paddingLength;
            switch (DataType.ToLower())
            {
                case "byte":
                    paddingLength = 1;
                    break;
                case "word":
                case "int":
                    paddingLength = 2;
                    break;
                case "dword":
                    paddingLength = 4;
                    break;
                default:
                    paddingLength = 1;
                    break;
            }
            return paddingLength;
        }

        /// <summary>
        /// This method Sets the Binary values based on the data type
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string SetBinaryValues(string value)
        {
            string binaryValue = null;
            try
            {
                // Each type is parsed with the matching integer TryParse, so text that is out of
                // range or not numeric leaves the result null. Examples: byte 5 gives 00000101;
                // int -1 gives sixteen 1s because Convert.ToString writes a short in two's
                // complement; unlisted types such as dint are parsed as byte and get no padding.
                switch (DataType.ToLower())
                {
                    case "byte":
                        if (byte.TryParse(value, out var byteValue))
                        {
                            binaryValue = Convert.ToString(byteValue, 2).PadLeft(8, '0');
                        }
                        break;
                    case "word":
                        if (ushort.TryParse(value, out var wordValue))
                        {
                            binaryValue = Convert.ToString(wordValue, 2).PadLeft(16, '0');
                        }
                        break;
                    case "int":
                        if (short.TryParse(value, out var intValue))
                        {
                            binaryValue = Convert.ToString(intValue, 2).PadLeft(16, '0');
                        }
                        break;
                    case "dword":
                        if (uint.TryParse(value, out var dWordValue))
                        {
                            binaryValue = Convert.ToString(dWordValue, 2).PadLeft(32, '0');
                        }
                        break;
                    default:
                        if (byte.TryParse(value, out var defaultValue))
                        {
                            binaryValue = Convert.ToString(defaultValue, 2);
                        }
                        break;
                }
            }
            catch (Exception)
            {
                throw;
            }
            return binaryValue;
        }

        /// <summary>
        /// This method Sets the Hexa Decimal Values based on the Data Type
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string SetHexValues(string value)
        {
            string hexValue = null;
            try
            {
                // Same parsing rules as SetBinaryValues, padded to 2, 4 or 8 digits. Example: word
                // 255 gives 00ff, which is upper-cased to 00FF on return, and int -1 gives FFFF; a
                // null result stays null.
                switch (DataType.ToLower())
                {
                    case "byte":
                        if (byte.TryParse(value, out var byteValue))
                        {
                            hexValue = Convert.ToString(byteValue, 16).PadLeft(2, '0');
                        }
                        break;
                    case "word":
                        if (ushort.TryParse(value, out var wordValue))
                        {
                            hexValue = Convert.ToString(wordValue, 16).PadLeft(4, '0');
                        }
                        break;
                    case "int":
                        if (short.TryParse(value, out var intValue))
                        {
                            hexValue = Convert.ToString(intValue, 16).PadLeft(4, '0');
                        }
                        break;
                    case "dword":
                        if (uint.TryParse(value, out var dWordValue))
                        {
                            hexValue = Convert.ToString(dWordValue, 16).PadLeft(8, '0');
                        }
                        break;
                    default:
                        if (byte.TryParse(value, out var defaultValue))
                        {
                            hexValue = Convert.ToString(defaultValue, 16);
                        }
                        break;
                }
            }
            catch (Exception)
            {
                throw;
            }
            return hexValue?.ToUpper();
        }
        #endregion
    }
}
