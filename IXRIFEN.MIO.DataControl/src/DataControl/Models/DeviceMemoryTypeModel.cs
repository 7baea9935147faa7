using IXRIFEN.MIO.DataControlLogic.Models;
using GalaSoft.MvvmLight;

namespace IXRIFEN.MIO.DataControl.Models
{
    /// <summary>
    /// The Device memory type Model
    /// </summary>
    public class DeviceMemoryTypeModel : ObservableObject
    {
        #region variable declarations

        private DeviceMemoryType deviceMemoryType;
        #endregion

        #region Property declarations

        /// <summary>
        ///  Get or Set Name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Get or Set Value
        /// </summary>
        public int Value { get; set; }
        /// <summary>
        /// Get or Set Offset
        /// </summary>
        public int Offset { get; set; }
        /// <summary>
        /// Get or Set Size
        /// </summary>
        public int Size { get; set; }
        /// <summary>
        /// Get or Set MaxSize
        /// </summary>
        public int MaxSize { get; set; }

        #endregion

        /// <summary>
        /// The Device memory type Model constructor
        /// </summary>
        /// <param name="deviceMemoryType"></param>
        public DeviceMemoryTypeModel(DeviceMemoryType deviceMemoryType)
        {
            // The fields are copied from the argument, not the clone, but hold the same values.
            this.deviceMemoryType = (DeviceMemoryType)deviceMemoryType.Clone();
            this.Name = deviceMemoryType.Name;
            this.Value = deviceMemoryType.Value;
            this.Offset = deviceMemoryType.Offset;
            this.Size = deviceMemoryType.Size;
            this.MaxSize = deviceMemoryType.MaxSize;
        }
    }
}
