using GalaSoft.MvvmLight;
using IXRIFEN.MIO.DataControl.Models;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace IXRIFEN.MIO.DataControlLogic.Models
{
    /// <summary>
    /// ChannelBit model class
    /// </summary>
    [DataContractAttribute(Name = "ChannelBit", Namespace = "")]
    public class ChannelBit : ObservableObject
    {
        #region Private variables
        private string onlineValue;
        /// <summary>
        /// Public so the value can be set without raising ForcedValue change notifications.
        /// </summary>
        public int? forcedValue;
        private EditMethod editMethod;
        #endregion

        #region Properties

        [DataMember]
        [XmlAttribute]
        public string identifier { get; set; }

        [DataMember]
        [XmlAttribute]
        public string text { get; set; }

        [XmlText]
        public string DefaultText { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets visible rule
        /// </summary>
        public Visible Visible { get; set; }

        /// <summary>
        /// Gets or sets data type
        /// </summary>
        public string DataType { get; set; }

        /// <summary>
        /// Gets or sets local address for display
        /// </summary>
        public string LocalAddressDisplay { get; set; }

        /// <summary>
        /// Gets or sets local address
        /// </summary>
        public double LocalAddress { get; set; }

        /// <summary>
        /// Gets or sets forced value
        /// </summary>
        public int? ForcedValue
        {
            get => forcedValue;
            set
            {
                forcedValue = value;
                RaisePropertyChanged("ForcedValue");
            }
        }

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
        /// Gets or sets edit method
        /// </summary>
        public EditMethod EditMethod
        {
            get
            {
                // When no edit method is set, a two-choice False/True option list with ids 0 and 1
                // is created on first read and kept.
                if (editMethod == null)
                {
                    List<Option> lstOptions = new List<Option>{ new Option { Id = 0, text = "False" },
                                                                new Option { Id = 1, text = "True" }
                                                              };
                    editMethod = new EditMethod { Type = "MultiChoice", Options = lstOptions.ToArray() };
                }
                return editMethod;
            }
            set
            {
                editMethod = value;
                RaisePropertyChanged("EditMethod");
            }
        }

        /// <summary>
        /// Link back to the owning channel; it is not set anywhere in this class.
        /// </summary>
        public Channel ParentChannel { get; set; }

        #endregion
    }
}
