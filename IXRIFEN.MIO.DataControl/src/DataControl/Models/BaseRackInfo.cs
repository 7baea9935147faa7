/*
 * Plain data holders for a base rack: its template, general settings and a slot configuration.
 * NumberOfRackSlots is stored separately from the RackSlots array, and nothing here keeps the two
 * in step.
 */
namespace IXRIFEN.MIO.DataControl.Models
{
	using IXRIFEN.MIO.DataControlLogic.Models;

	public class BaseRackInfo
	{
		public TemplateInfo TemplateInfo { get; set; }

		public BaseRackGeneral General { get; set; }

		public SlotConfig SlotConfig { get; set; }

	}
	public class SlotConfig
	{
		public int NumberOfRackSlots { get; set; }

		public RackSlotInfo[] RackSlots { get; set; }
	}
}
