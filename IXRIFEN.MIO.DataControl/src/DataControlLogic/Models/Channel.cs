using GalaSoft.MvvmLight;
using IXRIFEN.MIO.DataControl.Models;
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace IXRIFEN.MIO.DataControlLogic.Models
{
    /// <summary>
    /// Channel model class
    /// </summary>
    [DataContractAttribute(Name = "Channel", Namespace = "")]
    public class Channel : ObservableObject, ICloneable
    {
        private string onlineValue;

        private ChannelBit[] channelBits;

        /// <summary>
        /// Gets or sets channel name
        /// </summary>
        public Name Name { get; set; }

        /// <summary>
        /// Gets or sets channel group
        /// </summary>
        public Group Group { get; set; }

        /// <summary>
        /// Gets or sets channel Id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets channel type
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets channel direction
        /// </summary>
        public int Direction { get; set; }

        /// <summary>
        /// Gets or sets type ofsset
        /// </summary>
        public int TypeOffset { get; set; }

        /// <summary>
        /// Gets or sets data type
        /// </summary>
        public string DataType { get; set; }

        /// <summary>
        /// Gets or sets size of the channel
        /// </summary>
        public int SizeoftheChannel { get; set; }

        /// <summary>
        /// Gets or sets online edit allowed
        /// </summary>
        public byte OnlineEditAllowed { get; set; }

        /// <summary>
        /// Gets or sets bit splitable channel
        /// </summary>
        public bool BitSplitableChannel { get; set; }

        /// <summary>
        /// Gets or sets channel bits
        /// </summary>
        public ChannelBit[] ChannelBits
        {
            get => channelBits;
            set
            {
                if (channelBits != null)
                {
                    foreach (var item in channelBits)
                    {
                        item.PropertyChanged -= ChannelBit_PropertyChanged;
                    }
                }

                channelBits = value;

                if (channelBits != null)
                {
                    foreach (var item in channelBits)
                    {
                        item.PropertyChanged += ChannelBit_PropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets local address for display
        /// </summary>
        public string LocalAddressDisplay { get; set; }

        /// <summary>
        /// Gets or sets local address
        /// </summary>
        public int LocalAddress { get; set; }

        /// <summary>
        /// Gets or sets online value
        /// </summary>
        public string OnlineValue
        {
            get => onlineValue;
            set
            {
                onlineValue = value;
                base.RaisePropertyChanged("OnlineValue");
            }
        }

        /// <summary>
        /// Gets or sets forced value
        /// </summary>
        public int? forcedValue;
        public int?ForcedValue
        {
            get => forcedValue;
            set
            {
                forcedValue = value;
                RaisePropertyChanged("ForcedValue");
            }
        }

        /// <summary>
        /// Gets or sets channel bit offset
        /// </summary>
        public int ChannelBitOffset { get; set; }

        /// <summary>
        /// Gets or sets channel word offset
        /// </summary>
        public int ChannelWordOffset { get; set; }

        /// <summary>
        /// Gets or sets edit method
        /// </summary>
        public EditMethod EditMethod { get; set; }

        /// <summary>
        /// Gets or sets visible rule
        /// </summary>
        public Visible Visible { get; set; }

        #region Constructors

        /// <summary>
        /// On a fresh instance the flag is false and ChannelBits is null, so no bit handlers are
        /// attached here.
        /// </summary>
        public Channel()
        {
            if (BitSplitableChannel && ChannelBits != null)
            {
                foreach (var item in ChannelBits)
                {
                    item.PropertyChanged += ChannelBit_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Rebuilds the channel's forced value from the forced values of its bits whenever one bit
        /// changes.
        /// </summary>
        private void ChannelBit_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ForcedValue" && BitSplitableChannel)
            {
                // Calculate Channel Forced Value.
                BitArray myBitArray;
                int size = 0;

                // Width in bytes by data type: "byte" 1, "word" 2, "dword" and "int" 4, anything
                // else 1.
                switch (DataType.ToLower())
                {
                    case "byte":
                        size = 1;
                        break;
                    case "word":
                        size = 2;
                        break;
                    case "dword":
                    case "int":
                        size = 4;
                        break;
                    default:
                        size = 1;
                        break;
                }

                myBitArray = new BitArray(size * 8);

                foreach (var channelBit in ChannelBits)
                {
                    // Bit position is the bit's index in ChannelBits; bits past the data type's
                    // width are ignored.
                    var index = Array.IndexOf(ChannelBits, channelBit);

                    if (index < myBitArray.Length)
                    {
                        // A null forced value counts as false; any non-zero value counts as true.
                        myBitArray[index] = Convert.ToBoolean(channelBit.ForcedValue);
                    }
                }

                // Convert Bit array to Int
                int[] myArray = new int[1];
                // The bits are packed least significant first; for example bits 0 and 2 set in a
                // byte give 5.
                myBitArray.CopyTo(myArray, 0);

                this.ForcedValue = myArray[0];
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shallow copy: ChannelBits, EditMethod and the other reference members stay shared with
        /// the source.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion
    }
}
