namespace IXRIFEN.CommComponent
{
    /// <summary>
    /// Status codes for Parameters sent for write on Loop operational mode
    /// </summary>
    public enum ParametersWriteStatus : byte
    {
        /// <summary>
        /// Values start at 1, so 0 is not a valid status.
        /// </summary>
        Parameter_Not_Present_In_Write_List = 0x01,
        Parameter_Write_Pending = 0x02,
        Parameter_Write_Unsuccessful = 0x03,
        Parameter_Write_Successful = 0x04
    }
    public enum SDOOperation
    {
        /// <summary>
        /// Write is implicitly 2.
        /// </summary>
        Read = 1,
        Write
    }
}
