namespace IXRIFEN.CommComponent
{
    /// <summary>
    /// A value type, so a default instance has Slot 0 and ParameterId 0.
    /// </summary>
    public struct ParameterIdentification
    {
        /// <summary>
        /// Slot number
        /// </summary>
        public short Slot { get; set; }

        /// <summary>
        /// Parameter Id
        /// </summary>
        public int ParameterId { get; set; }
    }
}
