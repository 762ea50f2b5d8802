/*
 * Records a found printer's name, model, manufacturer and IEEE 1284 string, with timestamps for
 * when it was found and refreshed.
 */
namespace DalroTo.BriteLio.Transport.Models.SNMP
{
	using System;

	public class FindPrinterInfo
	{
		public string Name { get; set; }
		public string Model { get; set; }
		public string Manufacturer { get; set; }
		public string Ieee1284 { get; set; }
		public DateTime FoundAt { get; set; }
		public DateTime RefreshedAt { get; set; }
	}
}
