using System.Collections.ObjectModel;

namespace IXRIFEN.MIO.DataControl.Models.ModbusEditor
{
    /// <summary>
    /// Content of the I/O map dialog: word totals against the settings, offsets and the mapped rows.
    /// </summary>
    public class ModbusIOMapping
    {
        /// <summary>
        /// Lowercase member names are kept as the callers use them.
        /// </summary>
        public string totalIW { get; set; }

        public string totalQW { get; set; }

        public string settingIW { get; set; }

        public string settingQW { get; set; }

        public string IOConsumption { get; set; }

        public ProjectDetail SelectedIOModule { get; set; }

        public int StartingIWOffset { get; set; }

        public int StartingQWOffset { get; set; }

        public ObservableCollection<ModbusIOMappingQuery> IOMappingQueryDetail { get; set; }

        public ObservableCollection<ModbusIOStatusControl> IOMappingStatusControl { get; set; }
    }
}
