/*
 * XML root for an IOModules document; each IOModule element under it is read into Items.
 */
namespace IXRIFEN.MIO.DataControl.Models
{
    using IXRIFEN.MIO.DataControlLogic.Models;
	using System.Collections.Generic;
	using System.Xml.Serialization;

	[XmlRoot("IOModules")]
    public class ImportedIOModules
    {
        /// <summary>
        /// XmlElement keeps the list flat, so IOModule elements sit directly under the root with no
        /// wrapper. The initializer keeps Items non-null even when the document has no modules.
        /// </summary>
        [XmlElementAttribute("IOModule")]
        public List<IOModule> Items { get; set; } = new List<IOModule>();
    }
}
