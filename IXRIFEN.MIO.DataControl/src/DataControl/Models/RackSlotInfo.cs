/*
 * Per-slot rack data: the slot's index, number and primary-header flag, plus the integer codes of
 * the modules the slot accepts.
 */
namespace IXRIFEN.MIO.DataControl.Models
{
	using System.Collections.Generic;
	using System.Xml.Serialization;

	public class RackSlotInfo
	{
		public int RackSlotIndex{ get; set; }
		public int SlotNo{ get; set; }
		public bool IsPrimaryHeader{ get; set; }
		public string SystemModuleSlotNo { get; set; }

		/// <summary>
		/// Each integer is written as a ModuleType element inside a SupportedModules wrapper
		/// element.
		/// </summary>
		[XmlArrayItemAttribute("ModuleType")]
		public List<int> SupportedModules { get; set; }
	}

	/// <summary>
	/// A string list whose collection contract names each item ModuleType.
	/// </summary>
	[System.Runtime.Serialization.CollectionDataContractAttribute(Namespace="", ItemName="ModuleType")]
	public class SupportedModules : List<string>
	{

	}
}
