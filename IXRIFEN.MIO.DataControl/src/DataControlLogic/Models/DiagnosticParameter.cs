using GalaSoft.MvvmLight;
using IXRIFEN.MIO.DataControl.Models;

namespace IXRIFEN.MIO.DataControlLogic.Models
{
    /// <summary>
    /// Bindable diagnostic value; only Value raises change notifications, the other members are
    /// plain properties.
    /// </summary>
    public class DiagnosticParameter : ObservableObject
    {
        private string onlinevalue;

        /// <summary>
        /// Gets or sets diagnostic parameter name
        /// </summary>
        public Name Name { get; set; }

        /// <summary>
        /// Gets or sets diagnostic parameter group
        /// </summary>
        public Group Group { get; set; }

        /// <summary>
        /// Gets or sets offset of the diagnostic parameter
        /// </summary>
        public int DiagOffset { get; set; }

        /// <summary>
        /// Gets or sets data type of the diagnostic parameter
        /// </summary>
        public string DataType { get; set; }

        /// <summary>
        /// Gets or sets size of the diagnostic parameter
        /// </summary>
        public int Size { get; set; }

        /// <summary>
        /// Gets or sets diagnostic value
        /// </summary>
        public string Value
        {
            // The value is kept as a string, so conversion according to DataType and Size is left
            // to the caller.
            get => onlinevalue;
            set
            {
                onlinevalue = value;
                base.RaisePropertyChanged("Value");
            }
        }

        /// <summary>
        /// Gets or sets description
        /// </summary>
        public Description Description { get; set; }

        /// <summary>
        /// Gets or sets bit splitable diagnostic
        /// </summary>
        public byte BitSplitableDignostic { get; set; }

        /// <summary>
        /// Gets or sets collection of diagnostic bit
        /// </summary>
        public DiagBit[] DiagBits { get; set; }
    }
}
