using GalaSoft.MvvmLight;
using IXRIFEN.MIO.DataControl.Models;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace IXRIFEN.MIO.DataControlLogic.Models
{
    /// <summary>
    /// Diagnostic bit model class
    /// </summary>
    [DataContractAttribute(Name = "DiagBit", Namespace = "")]
    public class DiagBit : ObservableObject
    {
        #region Private variables
        /// <summary>
        /// Backing field for Value; every set raises a change notification, even when the value is
        /// unchanged.
        /// </summary>
        private string values;
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets name
        /// </summary>
        public Name Name { get; set; }

        /// <summary>
        /// Gets or sets byte offset of the diagnostic bit
        /// </summary>
        public string BitOffset { get; set; }

        /// <summary>
        /// Gets or sets diagnostic bit value
        /// </summary>
        public string Value
        {
            get => values;
            set
            {
                values = value;
                base.RaisePropertyChanged("Value");
            }
        }

        /// <summary>
        /// Gets or sets description
        /// </summary>
        public Description Description { get; set; }
        #endregion
    }
}
