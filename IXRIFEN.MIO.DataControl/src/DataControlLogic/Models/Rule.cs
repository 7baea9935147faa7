using System.Runtime.Serialization;

namespace IXRIFEN.MIO.DataControlLogic.Models
{
    /// <summary>
    /// Rule model class: the range of a value
    /// </summary>
    [DataContractAttribute(Name = "Rule", Namespace = "")]
    public class Rule
    {
        /// <summary>
        /// Gets or sets minimum
        /// </summary>
        public long Min { get; set; }

        /// <summary>
        /// Gets or sets maximum
        /// </summary>
        public long Max { get; set; }
    }
}
