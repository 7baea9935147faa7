namespace IXRIFEN.MIO.DataControl.Models.ModbusEditor
{
    /// <summary>
    /// Project, header and module of the query set being edited; names the I/O map export file.
    /// </summary>
    public class ProjectDetail
    {
        public string ProjecName { get; set; }

        public string ProjecPath { get; set; }

        public string Header { get; set; }

        public string Module { get; set; }
    }
}
