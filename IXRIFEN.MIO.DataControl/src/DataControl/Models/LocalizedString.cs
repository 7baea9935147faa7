/*
 * Base shape for localized text: identifier and text are read from XML attributes, and the
 * element's own content goes into DefaultText.
 */
namespace IXRIFEN.MIO.DataControl.Models
{
	using System.Xml.Serialization;
	using System.Runtime.Serialization;

	public abstract class LocalizedString
	{
		[DataMember]
		[XmlAttribute]
		public string identifier { get; set; }

		[DataMember]
		[XmlAttribute]
		public string text { get; set; }

		/// <summary>
		/// Defaults to empty rather than null when the element has no text content.
		/// </summary>
		[XmlText]
		public string DefaultText { get; set; } = string.Empty;

		/// <summary>
		/// Returns the text attribute, not DefaultText, so the result is null when that attribute
		/// is absent.
		/// </summary>
		public override string ToString()
		{
			return this.text;
		}
	}
}
