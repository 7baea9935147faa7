using IXRIFEN.MIO.DataControl.Models;
using System.Collections.Generic;

namespace IXRIFEN.MIO.DataControlLogic.Models
{
    /// <summary>
    /// HeaderInfo model class
    /// </summary>
    public class  HeaderInfo
    {
        /// <summary>
        /// Gets or sets template info
        /// </summary>
        public TemplateInfo TemplateInfo { get; set; }

        /// <summary>
        /// Gets or sets general settings
        /// </summary>
        public HeaderGeneral General { get; set; }

        /// <summary>
        /// Gets or sets specifications
        /// </summary>
        public Specification[] Specifications { get; set; }

        /// <summary>
        /// Gets or sets device memory restrictions
        /// </summary>
        public DeviceMemoryType[] DeviceMemoryInfo { get; set; }

        /// <summary>
        /// Gets or sets process data channels
        /// </summary>
        public Channel[] ProcessDataChannels { get; set; }

        /// <summary>
        /// Gets or sets collection of parameters
        /// </summary>
        public List<Parameter> Parameters { get; set; }

        /// <summary>
        /// Gets or sets representing device parameters
        /// </summary>
        public DiagnosticParameter[] HeaderDiagnosticParameters { get; set; }

        /// <summary>
        /// Gets or sets slot diagnostic parameters
        /// </summary>
        public DiagnosticParameter[] SlotDiagnosticParameters { get; set; }

        /// <summary>
        /// Gets or sets representing error codes
        /// </summary>
        public ErrorCode[] ErrorCodes { get; set; }

        /// <summary>
        /// Gets or sets mapping relationships
        /// </summary>
        public MappingRelationship[] MappingRelationships { get; set; }

        /// <summary>
        /// Gets or sets master mapping
        /// </summary>
        public List<ExtendedAddressMapping> MasterMapping { get; set; }
    }
}
