namespace IXRIFEN.MIO.DataControl.Models.ModbusEditor
{
    /// <summary>
    /// One query row of the I/O map dialog, merged from the query's parameter rows.
    /// </summary>
    public class ModbusIOMappingQuery
    {
        public int GroupNo { get; set; }

        public int QueryNo { get; set; }

        public int SizeOfIW { get; set; }

        public int SizeOfQW { get; set; }

        public string IWQWAddress { get; set; }

        public string SlaveDevice { get; set; }

        public string Functioncode { get; set; }

        public string MemoryType { get; set; }

        public string StartingAddress { get; set; }

        public string Quanity { get; set; }

        public bool IsMappingYes { get; set; }

        public string QueryDetail { get; set; }
    }
}
