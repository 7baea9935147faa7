using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace IXRIFEN.MIO.DataControlLogic.Models
{
    /// <summary>
    /// DeviceMemoryType model class
    /// </summary>
    [DataContractAttribute(Name = "DeviceMemoryType", Namespace = "")]
    public class DeviceMemoryType : ICloneable
    {
        /// <summary>
        /// Gets or sets device memory type name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets block value
        /// </summary>
        public int Value { get; set; }

        /// <summary>
        /// Gets or sets offset of the device memory type
        /// </summary>
        public int Offset { get; set; }

        /// <summary>
        /// Gets or sets size of the device memory type
        /// </summary>
        public int Size { get; set; }

        /// <summary>
        /// Gets or sets maximum size of the device memory type
        /// </summary>
        public int MaxSize { get; set; }

        #region Methods
        /// <summary>
        /// Shallow copy; every member is a string or int, so the copy is independent of its source.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
        #endregion
    }
}
