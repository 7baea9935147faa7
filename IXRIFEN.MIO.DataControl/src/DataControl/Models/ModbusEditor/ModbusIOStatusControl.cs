namespace IXRIFEN.MIO.DataControl.Models.ModbusEditor
{
    /// <summary>
    /// One status or control word of the I/O map with the meaning of its two bytes.
    /// </summary>
    public class ModbusIOStatusControl
    {
        public ModbusIOStatusControl(int no, string byte1, string byte0, string iwqwAddress, string memoryType)
        {
            No = no;
            Byte1 = byte1;
            Byte0 = byte0;
            IWQWAddress = iwqwAddress;
            MemoryType = memoryType;
        }

        public int No { get; set; }

        public string Byte1 { get; set; }

        public string Byte0 { get; set; }

        public string IWQWAddress { get; set; }

        public string MemoryType { get; set; }
    }
}
