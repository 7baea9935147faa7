using IXRIFEN.MIO.DataControl.Models;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace IXRIFEN.MIO.DataControlLogic.Models
{
    /// <summary>
    /// General model class
    /// </summary>
    [DataContractAttribute(Name = "General", Namespace = "")]
    public class General
    {
        /// <summary>
        /// Gets or sets the name of the product
        /// </summary>
        [DataMember(Name = "Name", Order = 1)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets ordering code of the product
        /// </summary>
        [DataMember(Name = "OrderingCode", Order = 2)]
        public string OrderingCode { get; set; }

        /// <summary>
        /// Gets or sets version of the product
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets system current consumption in mili amps
        /// </summary>
        public int SystemCurrentConsumption_mA { get; set; }

        /// <summary>
        /// Gets or sets field power supply
        /// </summary>
        public FieldPowerSupply FieldPowerSupply { get; set; }

        /// <summary>
        /// Gets or sets the description of the product
        /// </summary>
        [DataMember(Name = "Description", Order = 7)]
        public Description Description { get; set; }

        /// <summary>
        /// Gets or sets image path of the product
        /// </summary>
        [DataMember(Name = "Image", Order = 8)]
        public string Image { get; set; }

        /// <summary>
        /// Gets or sets icon
        /// </summary>
        [DataMember(Name = "Icon", Order = 9)]
        public string Icon { get; set; }

        /// <summary>
        /// Gets or sets help
        /// </summary>
        [DataMember(Name = "Help", Order = 10)]
        public string Help { get; set; }

        /// <summary>
        /// Gets or sets the module type
        /// </summary>
        public int ModuleType { get; set; }

        /// <summary>
        /// Gets or sets device driver used for the product
        /// </summary>
        public int DeviceDriverUsed { get; set; }

        /// <summary>
        /// Gets or sets module defined with structure
        /// </summary>
        public int ModuleDefinedWithStructure { get; set; }

        /// <summary>
        /// Gets or sets byte order
        /// </summary>
        public string ByteOrder { get; set; }

        /// <summary>
        /// Gets or sets address mapping supported
        /// </summary>
        public bool AddressMappingSupported { get; set; }

        /// <summary>
        /// Gets or sets master mapping supported
        /// </summary>
        public bool MasterMappingSupported { get; set; }

        /// <summary>
        /// Gets or sets adapters
        /// </summary>
        public List<Adapter> Adapters { get; set; }

        /// <summary>
        /// Gets or sets tab settings
        /// </summary>
        public List<TabSetting> TabSettings { get; set; }

        /// <summary>
        /// Gets or sets requires header assembly
        /// </summary>
        public bool RequiresHeaderAssembly { get; set; }

        /// <summary>
        /// Gets or sets security settings
        /// </summary>
        public SecuritySettings SecuritySettings { get; set; }
    }
}
