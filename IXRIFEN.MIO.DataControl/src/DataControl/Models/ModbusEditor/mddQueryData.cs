/*
 * Pairs a query number with a value, both as text.
 */
namespace IXRIFEN.MIO.DataControl.Models.ModbusEditor
{
    public class mddQueryData
    {
        public string QueryNo { get; set; }

        public string Value { get; set; }
    }
}
