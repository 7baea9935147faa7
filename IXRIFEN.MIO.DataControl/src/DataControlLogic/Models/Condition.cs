using System.Runtime.Serialization;

namespace IXRIFEN.MIO.DataControlLogic.Models
{
    /// <summary>
    /// Condition model class
    /// </summary>
    [DataContractAttribute(Name = "Condition", Namespace = "")]
    public class Condition
    {
        /// <summary>
        /// Gets or sets parameter number
        /// </summary>
        public int ParameterNumber { get; set; }
        /// <summary>
        /// Gets or sets operator
        /// </summary>
        public string Operator { get; set; }
        /// <summary>
        /// Gets or sets operand
        /// </summary>
        public int Operand { get; set; }
        /// <summary>
        /// Gets or sets next operation
        /// </summary>
        public string NextOperation { get; set; }
    }
}
