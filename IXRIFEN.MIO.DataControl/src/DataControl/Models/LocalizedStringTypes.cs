/*
 * Empty subclasses of LocalizedString. Each gives the same identifier/text/content shape its own
 * type, so a model can tell a title from a description, for example.
 */
namespace IXRIFEN.MIO.DataControl.Models
{
	using System.Xml.Serialization;
	using System.Runtime.Serialization;
	
	/// <summary>
	/// Group is the only one of these classes that carries a data-contract name, with an empty
	/// namespace.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute(Name="Group", Namespace="")]
	public class Group : LocalizedString
	{
	}
	
	public class Title : LocalizedString
	{
	}


	public class Value : LocalizedString
	{
	}


    public class Name : LocalizedString
    {
    }


    public class Description : LocalizedString
	{
	}

	public class Text : LocalizedString
	{
	}

	public class TabName : LocalizedString
	{
	}
}
