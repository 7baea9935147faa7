namespace IXRIFEN.CommComponent
{
	internal class Constants
	{
		/// <summary>
		/// Block Size for splitting service data into blocks.
		/// </summary>
		public const int Block_Size = 128;


		/// <summary>
		/// Retry count to access the device.
		/// </summary>
		public const int Retries = 5;

		/// <summary>
		/// Layer7_Block_Size equals the 2048 used directly by the block loops.
		/// </summary>
		public const int Layer7_Block_Size = 2048;



		/// <summary>
		/// USB_Block_Size is a separate block length for the USB link.
		/// </summary>
		public const int USB_Block_Size = 136;

		public const string AutomaticIPAssignedViaDCPH = "169.254";
	}
}
