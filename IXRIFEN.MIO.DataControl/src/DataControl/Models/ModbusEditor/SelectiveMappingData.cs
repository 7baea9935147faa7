namespace IXRIFEN.MIO.DataControl.Models.ModbusEditor
{
    /// <summary>
    /// Start and end offsets of the four selective mapping areas of a query.
    /// </summary>
    public class SelectiveMappingData
    {
        public int StartOffsetMappingArea1 { get; set; }

        public int EndOffsetMappingArea1 { get; set; }

        public int StartOffsetMappingArea2 { get; set; }

        public int EndOffsetMappingArea2 { get; set; }

        public int StartOffsetMappingArea3 { get; set; }

        public int EndOffsetMappingArea3 { get; set; }

        public int StartOffsetMappingArea4 { get; set; }

        public int EndOffsetMappingArea4 { get; set; }
    }
}
