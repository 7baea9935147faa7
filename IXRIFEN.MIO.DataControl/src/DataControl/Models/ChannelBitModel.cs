/*
 * Wraps one bit of a channel as an observable view-model whose setters raise change notifications,
 * and keeps the user's force choice for that bit in step with its parent ChannelModel. Choosing a
 * force option sets the bit's ForcedValue and PendingMask. It then packs the forced values and
 * masks of all sibling bits into one integer each and writes them to the parent's ForcedValue and
 * PendingMask. ForceValueState is recomputed on each such change by comparing against baseline
 * values (ReferenceForceOption, OriginalForceValue) and ForceValueDetectedOnHeader. Setting
 * ActualValue or FieldBusValue also refreshes their hex and binary text, formatted for the bit's
 * own DataType.
 */
using GalaSoft.MvvmLight;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.Infrastructure;
using System;
using System.Collections;
using System.Data;

namespace IXRIFEN.MIO.DataControl.Models
{
    public class ChannelBitModel : ObservableObject
    {

        private ChannelBit channelBit;
        /// <summary>
        /// ParentChannel must be assigned before SelectedForceOption, because that setter reads
        /// ParentChannel.ParentValueChaningFlag. The selected option is always empty at this point,
        /// so the inner branch runs whenever online editing is allowed.
        /// </summary>
        public ChannelBitModel(ChannelBit channelBit, ChannelModel parentChannel)
        {
            this.channelBit = channelBit;
            this.ParentChannel = parentChannel;
            if (string.IsNullOrEmpty(SelectedForceOption) && parentChannel.OnlineEditAllowed)
            {
                    // Type is compared case-insensitively against the enum names.
                    // ReferenceForceOption is set first, so the following SelectedForceOption
                    // equals the baseline and the state becomes NONE, since the header flag is
                    // still false. Unless the parent flag is set, SetForceValueAndMaskBit then
                    // writes ForcedValue null and PendingMask 0.
                    if (parentChannel.Type.ToLower() == ChannelType.MACRO_OUTPUT.ToString().ToLower()
                    ||
                    parentChannel.Type.ToLower() == ChannelType.MACRO_VIRTUAL.ToString().ToLower()
                    )
                {
                    this.ReferenceForceOption = "No Force";
                    this.SelectedForceOption = "No Force";
                }
                else
                {
                    // Null matches none of the cases in SetForceValueAndMaskBit, so when the
                    // parent flag is clear only the parent recompute runs for these channel types.
                    this.ReferenceForceOption = null;
                    this.SelectedForceOption = null;
                }

            }

            //If datatype is array_of_word, then min and max value will be set from rule

            if (parentChannel.DataType.ToLower().Equals("array_of_word"))
            {
                // For "array_of_word" parents the limits come from the edit rule. A null
                // EditMethod or Rule throws here.
                this.MinValue = this.channelBit.EditMethod.Rule.Min;
                this.MaxValue = this.channelBit.EditMethod.Rule.Max;
            }

        }
        public ChannelBit ChannelBit
        {
            get { return channelBit; }
        }

        /// <summary>
        /// Reading is null-safe, but writing requires a ChannelBit.
        /// </summary>
        public string text
        {
            get
            {
                return channelBit?.text;
            }
            set
            {
                channelBit.text = value;
                RaisePropertyChanged(nameof(text));
            }
        }
        #region Re-created property to store value from CODESYS

        public string LocalAddressDisplay { get; set; }
        private string masterAddress;

        public string MasterAddress
        {
            get { return masterAddress; }
            set
            {
                masterAddress = value;
                RaisePropertyChanged(nameof(MasterAddress));
            }
        }

        /// <summary>
        /// FieldBus Address
        /// </summary>
        private string fieldBusAddress;
        public string FieldBusAddress
        {
            get { return fieldBusAddress; }
            set
            {
                fieldBusAddress = value;
                RaisePropertyChanged(nameof(FieldBusAddress));
            }
        }
        public double LocalAddress { get; set; }
        public double? CompleteAddress { get; set; }

        public int? MajorAddress { get; set; }

        public int? MinorAddress { get; set; }
        public string DataType { get; set; }

        private ChannelModel parentChannel;
        public ChannelModel ParentChannel
        {
            get { return parentChannel; }
            set
            {
                parentChannel = value;
                RaisePropertyChanged(nameof(ParentChannel));
            }
        }

        private string onlineValue;
        public string OnlineValue
        {
            get { return onlineValue; }
            set
            {
                onlineValue = value;
                RaisePropertyChanged(nameof(OnlineValue));
            }
        }

        /// <summary>
        /// Baseline for ForcedValue: when a new ForcedValue equals it, the state drops to WRITTEN
        /// or NONE instead of WRITING. Null equals null here, so clearing an unforced bit does not
        /// mark it WRITING.
        /// </summary>
        public double? OriginalForceValue { get; set; }
        private string actualValue;
        /// <summary>
        /// Hex and binary text are derived before the change notification, so listeners of
        /// ActualValue see all three values in step. Both are null when the text does not parse for
        /// DataType.
        /// </summary>
        public string ActualValue
        {
            get { return actualValue; }
            set
            {
                actualValue = value;
                ActualValueHex = SetHexValues(value);
                ActualValueBin = SetBinaryValues(value);
                RaisePropertyChanged(nameof(ActualValue));
            }
        }

        private string actualValueHex;
        public string ActualValueHex 
        {
            get { return actualValueHex; }          
            set
            {
                actualValueHex = value;
                RaisePropertyChanged(nameof(ActualValueHex));
            }
        }

        private string actualValueBin;

        public string ActualValueBin
        {
            get { return actualValueBin; }
            set
            {
                actualValueBin = value;
                RaisePropertyChanged(nameof(ActualValueBin));
            }
        }



        public bool? WrittenMask { get; set; }

        /// <summary>
        /// Per bit, SetForceValueAndMaskBit stores 0 or 1 here; CalculateParentForceValueAndMask
        /// treats any non-zero value as a set mask bit.
        /// </summary>
        private int? pendingMask;
        public int? PendingMask
        {
            get { return pendingMask; }
            set
            {
                pendingMask = value;
                RaisePropertyChanged(nameof(PendingMask));
            }
        }

        /// <summary>
        /// A new array is returned on each read. These strings must match the cases in
        /// SetForceValueAndMaskBit and the "No Force" literals used elsewhere, or a choice will
        /// leave ForcedValue and PendingMask unchanged.
        /// </summary>
        public string[] ForceOptions
        {
            get
            { return (new[] { "No Force", "Force to TRUE", "Force to FALSE" }); }
        }

        /// <summary>
        /// Picks WRITTEN over NONE in the SelectedForceOption and ForcedValue setters when the new
        /// value matches its baseline.
        /// </summary>
        public bool ForceValueDetectedOnHeader { get; set; }

        private string selectedForceOption;
        /// <summary>
        /// The state is decided against ReferenceForceOption before the field is stored. With a "No
        /// Force" baseline, picking "Force to TRUE" gives WRITING; picking "No Force" again gives
        /// NONE, or WRITTEN when ForceValueDetectedOnHeader is set. When SetForceValueAndMaskBit
        /// runs, it assigns ForcedValue, whose setter sets ForceValueState again from
        /// OriginalForceValue, so that later comparison is what remains.
        /// </summary>
        public string SelectedForceOption
        {
            get
            {
                return selectedForceOption;
            }
            set
            {
                if (ReferenceForceOption == value)
                {
                    if (ForceValueDetectedOnHeader)
                    {
                        ForceValueState = WriteValueState.WRITTEN;
                    }
                    else
                    {
                        ForceValueState = WriteValueState.NONE;
                    }
                }
                else
                {
                    ForceValueState = WriteValueState.WRITING;
                }
                selectedForceOption = value;

                //Call only if the bit is updated from the user, not while the parent channel is changing
                if (!this.ParentChannel.ParentValueChaningFlag)
                {
                    SetForceValueAndMaskBit();
                }
               
                RaisePropertyChanged(nameof(SelectedForceOption));
            }
        }

        /// <summary>
        /// Baseline for SelectedForceOption. It raises no change notification, and when both change
        /// it must be set before SelectedForceOption so the comparison sees the new baseline.
        /// </summary>
        private string referenceForceOption;
        public string ReferenceForceOption
        {
            get { return referenceForceOption; }
            set
            {
                referenceForceOption = value;
            }
        }

        /// <summary>
        /// Reading is null-safe; writing requires a ChannelBit. The constructor reads
        /// EditMethod.Rule for "array_of_word" parents.
        /// </summary>
        public EditMethod EditMethod
        {
            get { return channelBit?.EditMethod; }
            set
            {
                channelBit.EditMethod = value;
                RaisePropertyChanged(nameof(EditMethod));
            }
        }

        private WriteValueState forceValueState;
        public WriteValueState ForceValueState
        {
            get
            {
                return forceValueState;
            }
            set
            {
                forceValueState = value;
                RaisePropertyChanged(nameof(ForceValueState));
            }
        }

        private string fieldBusValue;
        /// <summary>
        /// Mirrors ActualValue: hex and binary forms are refreshed by the same DataType rules
        /// before notifying.
        /// </summary>
        public string FieldBusValue
        {
            get
            {
                return fieldBusValue;
            }
            set
            {
                fieldBusValue = value;
                FieldBusValueHex = SetHexValues(value);
                FieldBusValueBin = SetBinaryValues(value);
                RaisePropertyChanged(nameof(FieldBusValue));
            }
        }

        private string fieldBusValueHex;

        public string FieldBusValueHex
        {
            get { return fieldBusValueHex; }
            set
            {
                fieldBusValueHex = value;
                RaisePropertyChanged(nameof(FieldBusValueHex));
            }
        }

        private string fieldBusValueBin;

        public string FieldBusValueBin
        {
            get { return fieldBusValueBin; }
            set
            {
                fieldBusValueBin = value;
                RaisePropertyChanged(nameof(FieldBusValueBin));
            }
        }

        /// <summary>
        /// This property is used to control Bit visibility
        /// </summary>
        private bool isVisible;
        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
            set
            {
                isVisible = value;
                RaisePropertyChanged(nameof(IsVisible));
            }
        }

        private double? forcedValue;
        public double? ForcedValue
        {
            get { return forcedValue; }
            set
            {
                // Lifted equality on double?: null equals only null and a number equals only the
                // same number. For example, 1 against a null baseline yields WRITING.
                if (OriginalForceValue == value)
                {
                    if (ForceValueDetectedOnHeader)
                    {
                        ForceValueState = WriteValueState.WRITTEN;
                    }
                    else
                    {
                        ForceValueState = WriteValueState.NONE;
                    }
                }
                else
                {
                    ForceValueState = WriteValueState.WRITING;
                }

                forcedValue = value;
                // IsNoForce follows ForcedValue alone, so "Force to FALSE", which leaves
                // ForcedValue null, also makes it true; PendingMask is what separates that option
                // from "No Force".
                this.IsNoForce = !forcedValue.HasValue;
                RaisePropertyChanged(nameof(ForcedValue));
            }
        }

        private bool isNoForce;

        public bool IsNoForce
        {
            get { return isNoForce; }
            set
            {
                isNoForce = value;
                RaisePropertyChanged(nameof(IsNoForce));
            }
        }

        //this method is used to calculate forced value and pending mask on channel from individual bits
        private void CalculateParentForceValueAndMask()
        {
            // Only bit-splittable parents with a ChannelBits array are recomputed. Each call
            // rebuilds both parent values from all siblings, not just this bit, so the result does
            // not depend on which bit changed.
            if (!ParentChannel.BitSplitableChannel || ParentChannel.ChannelBits == null)
            {
                return;
            }

            try
            {
                BitArray bitArray, bitArrayMask; int byteLength = 0;
                string type = ParentChannel.DataType.ToLower();
                // The width follows the parent DataType: byte is 1 byte, word and int are 2, dword
                // is 4, and anything else is 1. That gives 8, 16 or 32 bit slots.
                switch (type)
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
                bitArray = new BitArray(byteLength * 8);
                bitArrayMask = new BitArray(byteLength * 8);
                // Sibling i fills bit i, least significant first. Only siblings whose DataType is
                // "byte" or "bool" count; a null DataType is skipped, and indexes past the width
                // are dropped. A bit is set when ForcedValue, or PendingMask for the mask, is
                // non-zero, and null counts as 0.
                for (int i = 0; i < ParentChannel.ChannelBits.Length; i++)
                {

                    if (ParentChannel.ChannelBits[i].DataType?.ToLower() == "byte" || ParentChannel.ChannelBits[i].DataType?.ToLower() == "bool")
                    {
                        if (i < bitArray.Length)
                        {
                            bitArray[i] = ParentChannel.ChannelBits[i].ForcedValue == null ? System.Convert.ToBoolean(0) : System.Convert.ToBoolean((double)ParentChannel.ChannelBits[i].ForcedValue);
                            bitArrayMask[i] = ParentChannel.ChannelBits[i].PendingMask != null ? System.Convert.ToBoolean((int)ParentChannel.ChannelBits[i].PendingMask) : System.Convert.ToBoolean(0);
                        }
                    }
                }
                // BitArray.CopyTo puts bit 0 into the lowest bit of the int, and one int holds all
                // 32 possible slots. Example: bit 0 "Force to TRUE" (value 1, mask 1) and bit 2
                // "Force to FALSE" (value null, mask 1) give a forced value of 1 and a mask of 5.
                int[] forcedValueBits = new int[1]; bitArray.CopyTo(forcedValueBits, 0);
                int[] pendingMaskBits = new int[1]; bitArrayMask.CopyTo(pendingMaskBits, 0);

                ParentChannel.PendingMask = pendingMaskBits[0];
                // A zero mask means no bit is forced, so the parent ForcedValue is cleared.
                // Otherwise the int is read as unsigned, so a dword with only bit 31 set gives
                // 2147483648 rather than a negative number.
                if (pendingMaskBits[0] == 0)
                {
                    this.ParentChannel.ForcedValue = null;
                }
                else
                {
                    this.ParentChannel.ForcedValue = Convert.ToDouble((uint)forcedValueBits[0]);
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        private void SetForceValueAndMaskBit()
        {
            try
            {
                // ChildValueChangingFlag stays true while this bit's values and the parent's are
                // written, and is reset afterwards. If the recompute throws, the rethrow leaves it
                // true.
                this.ParentChannel.ChildValueChangingFlag = true;

                // An option not listed, including null, changes neither ForcedValue nor
                // PendingMask, but the parent is still recomputed. "Force to FALSE" forces a 0 by
                // setting the mask with no forced value.
                switch (SelectedForceOption)
                {
                    case "No Force":
                        this.ForcedValue = null;
                        this.PendingMask = 0;
                        break;
                    case "Force to FALSE":
                        this.ForcedValue = null;
                        this.PendingMask = 1;
                        break;
                    case "Force to TRUE":
                        this.ForcedValue = 1;
                        this.PendingMask = 1;
                        break;
                }

                CalculateParentForceValueAndMask();

                this.ParentChannel.ChildValueChangingFlag = false;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// ReferenceForceOption is set before SelectedForceOption so the two match, and that setter
        /// may recompute the parent. The state is then set to NONE and the header flag cleared, so
        /// the bit reads as unforced whatever the setters decided.
        /// </summary>
        public void ClearForceValue()
        {
            this.ForcedValue = null;
            this.ReferenceForceOption = "No Force";
            this.SelectedForceOption = "No Force";
            this.ForceValueState = WriteValueState.NONE;
            this.ForceValueDetectedOnHeader = false;
        }

        /// <summary>
        /// Parses the decimal text at the width of this bit's own DataType and pads to that width;
        /// text that does not parse or overflows the type yields null. Example: byte "5" gives
        /// "00000101", and int "-1" gives sixteen 1s, because Convert.ToString renders a negative
        /// short in two's complement. A dword is widened to long, since Convert.ToString has no
        /// base overload for uint. Other or null types parse as a byte with no padding.
        /// </summary>
        private string SetBinaryValues(string value)
        {
            string binaryValue = null;
            try
            {
                switch (DataType?.ToLower())
                {
                    case "byte":
                        if (byte.TryParse(value, out byte parsedByteValue))
                        {
                            binaryValue = Convert.ToString(parsedByteValue, 2).PadLeft(8, '0');
                        }
                        break;
                    case "word":
                        if (ushort.TryParse(value, out ushort parsedWordValue))
                        {
                            binaryValue = Convert.ToString(parsedWordValue, 2).PadLeft(16, '0');
                        }
                        break;
                    case "int":
                        if (short.TryParse(value, out short parsedIntValue))
                        {
                            binaryValue = Convert.ToString(parsedIntValue, 2).PadLeft(16, '0');
                        }
                        break;
                    case "dword":
                        if (uint.TryParse(value, out uint parsedDwordValue))
                        {
                            binaryValue = Convert.ToString((long)parsedDwordValue, 2).PadLeft(32, '0');
                        }
                        break;
                    default:
                        if (byte.TryParse(value, out byte parsedDefaultValue))
                        {
                            binaryValue = Convert.ToString(parsedDefaultValue, 2);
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
        /// For "array_of_word" parents the constructor copies these from the edit rule.
        /// </summary>
        public long MinValue { get; set; }
        public long MaxValue { get; set; }
        private void CalculateMinMaxLimits()
        {
            if (string.IsNullOrEmpty(DataType))
            {
                return;
            }

            try
            {
                switch (DataType.ToLower())
                {
                    case "byte":
                        this.MinValue = Byte.MinValue;
                        this.MaxValue = Byte.MaxValue;
                        break;

                    case "word":
                       
                        this.MinValue = 0;
                        this.MaxValue = 65535;
                        break;
                    
                    case "dword":

                        this.MinValue = 0;
                        this.MaxValue = 4294967295;
                        break;

                    case "int":

                        this.MinValue = Int16.MinValue;
                        this.MaxValue = Int16.MaxValue;
                        break;

                    case "dint":
                        this.MinValue = Int32.MinValue;
                        this.MaxValue = Int32.MaxValue;
                        break;

                    case "array_of_word":
                        this.MinValue = Int32.MinValue;
                        this.MaxValue = Int32.MaxValue;
                        break;
                    default:
                        this.MinValue = 0;
                        this.MaxValue = 0;
                        break;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns a .NET format string for uppercase hex with a fixed digit count per DataType:
        /// byte 2, word and int 4, dword and dint 8, and plain "X" otherwise. DataType must be
        /// non-null, since it is lowered without a null check.
        /// </summary>
        public string HexFormat
        {
            get
            {
                String hex = null;
                switch (DataType.ToLower())
                {
                    case "byte":
                        hex = "X2";
                        break;
                    case "word":
                        hex = "X4";
                        break;
                    case "dword":
                        hex = "X8";
                        break;
                    case "int":
                        hex = "X4";
                        break;
                    case "dint":
                        hex = "X8";
                        break;
                    default:
                        hex = "X";
                        break;

                }
                return hex;
            }

        }

        /// <summary>
        /// Uses the same parsing and width rules as SetBinaryValues in base 16, then upper-cases
        /// the result. Example: byte "10" gives "0A" and int "-2" gives "FFFE". Unparsable text
        /// returns null.
        /// </summary>
        private string SetHexValues(string value)
        {
            string hex = null;
            try
            {
                switch (DataType?.ToLower())
                {
                    case "byte":
                        if (byte.TryParse(value, out byte parsedByteValue))
                        {

                            hex = Convert.ToString(parsedByteValue, 16).PadLeft(2, '0');
                        }
                        break;
                    case "word":
                        if (ushort.TryParse(value, out ushort parsedWordValue))
                        {
                            hex = Convert.ToString(parsedWordValue, 16).PadLeft(4, '0');
                        }
                        break;
                    case "int":
                        if (short.TryParse(value, out short parsedIntValue))
                        {
                            hex = Convert.ToString(parsedIntValue, 16).PadLeft(4, '0');
                        }
                        break;
                    case "dword":
                        if (uint.TryParse(value, out uint parsedDwordValue))
                        {
                            hex = Convert.ToString((long)parsedDwordValue, 16).PadLeft(8, '0');
                        }
                        break;
                    default:
                        if (byte.TryParse(value, out byte parsedDefaultValue))
                        {
                            hex = Convert.ToString(parsedDefaultValue, 16);
                        }
                        break;
                }
            }
            catch (Exception)
            {
                throw;
            }
            return hex?.ToUpper();
        }
        #endregion

    }
}
