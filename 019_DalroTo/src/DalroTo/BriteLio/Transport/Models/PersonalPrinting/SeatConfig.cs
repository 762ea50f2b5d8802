/*
 * Describes one seat: it defaults to the name "?", to active, and to a single "?" service ID,
 * while both mode enums start at their zero value.
 */
namespace DalroTo.BriteLio.Transport.Models.PersonalPrinting
{
	public class SeatConfig
	{
		public string SeatName { get; set; } = "?";

		public bool IsActive { get; set; } = true;

		public string[] ServiceConfigIds { get; set; } = { "?" };

		public MultiServiceMode MultiServiceMode { get; set; }

		public JobHandlingMode JobHandlingMode { get; set; }
	}
}
