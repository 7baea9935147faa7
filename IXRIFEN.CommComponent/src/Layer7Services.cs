namespace IXRIFEN.CommComponent
{
    /// <summary>
    /// Contains the services available in the application layer
    /// </summary>
    public enum Layer7Services : byte
    {
        /// <summary>
        /// Requests header information
        /// </summary>
        Request_Header_Info = 0x10,
        /// <summary>
        /// Sets whether the slots are 16 or 32,
        /// Performs slot scan during startup. 
        /// </summary>
        Connect = 0x11,
        /// <summary>
        /// Dissconnects Header
        /// </summary>
        Disconnect = 0x12,
        /// <summary>
        /// Resets header
        /// </summary>
        Reset_Header = 0x13,
        /// <summary>
        /// Performs slot scan
        /// </summary>
        Scan_IO_Modules = 0x14,
        /// <summary>
        /// Requests header for slot Positions
        /// </summary>
        Read_Header_Slot_Position = 0x15,
        /// <summary>
        /// Indicates header to wait for configuration data to download
        /// Service_Data =Number of bins to be send
        /// </summary>
        Start_Configuration_Data_Download = 0x20,
        /// <summary>
        /// Sends the configuration data to the header
        /// </summary>
        [ServiceIdentifier(true)]
        Download_Configuration_Data = 0x21,
        /// <summary>
        /// Once the configuration data is downloaded, 
        /// PC tool sends this verification command to check 
        /// if the download is successful
        /// </summary>
        Verify_Configuration_Data_download = 0x22,
        /// <summary>
        /// Indicates the header to start the configuration data upload.
        /// </summary>
        Start_Upload_Configuration_Data = 0x23,
        /// <summary>
        /// Requests header for the current configuration data.
        /// </summary>
        [ServiceIdentifier(true)]
        Upload_Configuration_Data = 0x24,

        /// <summary>
        /// Request carries memory type, offset and length.
        /// </summary>
        [ServiceIdentifier(true)]
        Read_Memory = 0x30,
        [ServiceIdentifier(true)]
        Write_Memory = 0x31,


        /// <summary>
        /// Requests in this group carry a parameter count and a parameter list.
        /// </summary>
        [ServiceIdentifier(true)]
        Write_Parameter = 0x40,
        [ServiceIdentifier(true)]
        Get_Parameter_Write_Status = 0x41,
        [ServiceIdentifier(true)]
        Clear_Parameter_List = 0x42,
        /// <summary>
        /// Takes no service data, unlike the neighbouring parameter services.
        /// </summary>
        Get_Online_Write_Parameter_List = 0x43,
        [ServiceIdentifier(true)]
        Enable_Disable_Output_Test_Mode_State = 0x50,
        [ServiceIdentifier(true)]
        Write_Forced_Output_List = 0x51,
        [ServiceIdentifier(true)]
        Clear_Forced_Output_List = 0x52,
        /// <summary>
        /// Takes no service data.
        /// </summary>
        Get_Forced_Output_List = 0x53,
        [ServiceIdentifier(true)]
        Register_SDO_Request = 0x60,
        [ServiceIdentifier(true)]
        Read_SDO_Request_Result = 0x61,
        /// <summary>
        /// Has no ServiceIdentifier, so no service data is sent.
        /// </summary>
        Switch_Header_Status = 0xF0,
        /// <summary>
        /// Custom service type for future purposes
        /// </summary>
        [ServiceIdentifier(true)]
        Other = 0xFF,

        //Calibration Services
        /// <summary>
        /// Used to read the LoadCell Calibration Constants
        /// </summary>
        [ServiceIdentifier(true)]
        Read_Loadcell_Configuration = 0x70,

        /// <summary>
        /// Takes the mode (1 to enter, 0 to exit) and the slot.
        /// </summary>
        [ServiceIdentifier(true)]
        Switch_OR_Exit_Calibration_Mode = 0x71,

        [ServiceIdentifier(true)]
        Set_Calibration_Method = 0x72,


        [ServiceIdentifier(true)]
        Record_Calibration_Point = 0x73,
        [ServiceIdentifier(true)]
        Save_Calibration = 0x74,

        [ServiceIdentifier(true)]
        Read_Calibration_Data = 0x75,

        /// <summary>
        /// This attribute applies to Request_Configuration_Info.
        /// </summary>
        [ServiceIdentifier(true)]

        Request_Configuration_Info = 0xF1,
    }
}
