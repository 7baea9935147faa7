using IXRIFEN.MIO.DataControl.Models;
using System.Runtime.Serialization;

namespace IXRIFEN.MIO.DataControlLogic.Models
{
    /// <summary>
    /// Specification model class: one title and value of a catalogue entry's data sheet
    /// </summary>
    [DataContractAttribute(Name = "Specification", Namespace = "")]
    public class Specification
    {
        /// <summary>
        /// Gets or sets title
        /// </summary>
        public Title Title { get; set; }

        /// <summary>
        /// Gets or sets value
        /// </summary>
        public Value Value { get; set; }
    }
}
