using System.Runtime.Serialization;

namespace IXRIFEN.MIO.DataControlLogic.Models
{
    /// <summary>
    /// Adapter model class
    /// </summary>
    [DataContractAttribute(Name = "Adapter", Namespace = "")]
    public class Adapter
    {
        /// <summary>
        /// Gets or sets ProductType
        /// </summary>
        public int ProductType { get; set; }

        /// <summary>
        /// Gets or sets Role
        /// </summary>
        public int Role { get; set; }

        /// <summary>
        /// Gets or sets Interface
        /// </summary>
        public string Interface { get; set; }
    }
}
