namespace IXRIFEN.MIO.DataControl.Models.ModbusEditor
{
    /// <summary>
    /// The parameter values of one query as text, as they are joined into its MDD string.
    /// </summary>
    public class QueryDataParameters
    {
        public QueryDataParameters()
        {
            // Callers fill the mapping offsets right after construction.
            SelectiveMappingData = new SelectiveMappingData();
        }

        public string GroupNo { get; set; }

        public string QueryNo { get; set; }

        public string AddToCyclicSelected { get; set; }

        public string SlaveDeviceSelected { get; set; }

        public string FunctionCodeSelected { get; set; }

        public string StartingAddress { get; set; }

        public string Quantity { get; set; }

        public string ByteSwapping { get; set; }

        public string IOMemoryOffset { get; set; }

        public string SelectiveMapping { get; set; }

        public SelectiveMappingData SelectiveMappingData { get; set; }
    }
}
