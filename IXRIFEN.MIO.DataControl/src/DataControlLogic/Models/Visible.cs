using System.Runtime.Serialization;

namespace IXRIFEN.MIO.DataControlLogic.Models
{
    /// <summary>
    /// Visible rule model class: Value when there is no condition, else the conditions decide
    /// </summary>
    [DataContractAttribute(Name = "Visible", Namespace = "")]
    public class Visible
    {
        /// <summary>
        /// Gets or sets conditions
        /// </summary>
        public Condition[] Conditions { get; set; }

        /// <summary>
        /// Gets or sets value
        /// </summary>
        public bool? Value { get; set; }
    }
}
