/*
 * Declares a choice entry with an identifier, a numeric Id and text, serialized as data-contract
 * members and XML attributes.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
namespace IXRIFEN.MIO.DataControlLogic.Models
{
	[DataContract(Name = "Option", Namespace = "")]
	public class Option
	{
		[DataMember]
		[XmlAttribute]
		public string identifier { get; set; }
		[DataMember]
		[XmlAttribute]
		public int Id { get; set; }
		[DataMember]
		[XmlAttribute]
		public string text { get; set; }
	}
}
