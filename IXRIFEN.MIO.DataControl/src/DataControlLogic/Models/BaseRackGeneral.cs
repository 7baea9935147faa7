namespace IXRIFEN.MIO.DataControlLogic.Models
{
    /// <summary>
    /// Adds slot number and assembly variant to the shared General description.
    /// </summary>
    public class BaseRackGeneral : General
    {
        /// <summary>
        /// Gets or sets  slot No
        /// </summary>
        public ushort SlotNo { get; set; }

        /// <summary>
        /// Gets or sets Assembly variant
        /// </summary>
        public string AssemblyVariant { get; set; }
    }
}
