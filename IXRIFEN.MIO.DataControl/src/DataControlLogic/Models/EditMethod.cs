using System.Runtime.Serialization;

namespace IXRIFEN.MIO.DataControlLogic.Models
{
    /// <summary>
    /// EditMethod model class
    /// </summary>
    [DataContractAttribute(Name = "EditMethod", Namespace = "")]
    public class EditMethod
    {
        /// <summary>
        /// Gets or sets edit method type
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets rule
        /// </summary>
        public Rule Rule { get; set; }

        /// <summary>
        /// Gets or sets options
        /// </summary>
        public Option[] Options { get; set; }

        /// <summary>
        /// Gets or sets default value
        /// </summary>
        public int DefaultValue { get; set; }
    }
}
