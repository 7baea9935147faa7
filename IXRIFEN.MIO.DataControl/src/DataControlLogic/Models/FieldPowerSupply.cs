using System.Runtime.Serialization;

namespace IXRIFEN.MIO.DataControlLogic.Models
{
    /// <summary>
    /// FieldPowerSupply model class
    /// </summary>
    [DataContractAttribute(Name = "FieldPowerSupply", Namespace = "")]
    public class FieldPowerSupply
    {
        /// <summary>
        /// Gets or sets input voltage in volts
        /// </summary>
        public int InputVoltageInVolts { get; set; }

        /// <summary>
        /// Gets or sets maximum current in mili amps
        /// </summary>
        public int MaximumCurrentIn_mA { get; set; }
    }
}
