using IXRIFEN.MIO.DataControl.Models;

namespace IXRIFEN.MIO.DataControlLogic.Models
{
    /// <summary>
    /// HeaderGeneral model class
    /// </summary>
    public class HeaderGeneral : General
    {
        /// <summary>
        /// Gets or sets group
        /// </summary>
        public Group Group { get; set; }

        /// <summary>
        /// Gets or sets fieldBus
        /// </summary>
        public string FieldBus { get; set; }

        /// <summary>
        /// Gets or sets maximum number of IO modules
        /// </summary>
        public int MaxNumberOfIOModules { get; set; }

        /// <summary>
        /// Gets or sets station number applicable
        /// </summary>
        public bool StationNumberApplicable { get; set; }

        /// <summary>
        /// Gets or sets ethernet port avaliable
        /// </summary>
        public bool EthernetPortAvailable { get; set; }

        /// <summary>
        /// Gets or sets ethernet port available for configuration
        /// </summary>
        public bool EthernetPortAvailableForConfiguration { get; set; }

        /// <summary>
        /// Gets or sets serial port available for configuration
        /// </summary>
        public bool SerialPortAvailableForConfiguration { get; set; }

        /// <summary>
        /// Gets or sets maximum number of dynamic parameter entries
        /// </summary>
        public int MaxNumberOfDynamicParameterEntries { get; set; }

        /// <summary>
        /// Gets or sets maximum number of forced output entries
        /// </summary>
        public int MaxNumberOfForcedOutputEntries { get; set; }

        /// <summary>
        /// Gets or sets mapping prameters required
        /// </summary>
        public bool MappingParametersRequired { get; set; }

        /// <summary>
        /// Gets or sets amd file present
        /// </summary>
        public bool AMDFilePresent { get; set; }

        /// <summary>
        /// Gets or sets supported assemblies
        /// </summary>
        public Assembly[] SupportedAssemblies { get; set; }

        /// <summary>
        /// Gets or sets ethernet support
        /// </summary>
        public bool EthernetSupport { get; set; }

        /// <summary>
        /// Gets or sets reserved module supported
        /// </summary>
        public bool ReservedModuleSupported { get; set; }

    }

    /// <summary>
    /// Assembly model class
    /// </summary>
    public class Assembly
    {
        /// <summary>
        /// Gets or sets assembly name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets assembly description
        /// </summary>
        public string Description { get; set; }
    }
}
