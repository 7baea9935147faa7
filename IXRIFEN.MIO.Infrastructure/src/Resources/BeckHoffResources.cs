namespace IXRIFEN.MIO.Infrastructure.Resources
{
    /// <summary>
    /// Texts shown for values read back from a base rack header.
    /// </summary>
    public static class BeckHoffResources
    {
        /// <summary>
        /// Shown for a subnet mask of 0.0.0.0.
        /// </summary>
        public const string SubnetNotAssignedString = "Not assigned";
    }
}
