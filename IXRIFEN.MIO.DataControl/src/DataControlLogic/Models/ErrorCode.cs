using IXRIFEN.MIO.DataControl.Models;
using System.Runtime.Serialization;

namespace IXRIFEN.MIO.DataControlLogic.Models
{
    /// <summary>
    /// ErrorCode model class
    /// </summary>
    [DataContractAttribute(Name = "ErrorCode", Namespace = "")]
    public class ErrorCode
    {
        /// <summary>
        /// Gets or sets error code value
        /// </summary>
        public int Value { get; set; }

        /// <summary>
        /// Gets or sets error text
        /// </summary>
        public Text Text { get; set; }

        /// <summary>
        /// Gets or sets helpindex for the error
        /// </summary>
        public int HelpIndex { get; set; }
    }
}
