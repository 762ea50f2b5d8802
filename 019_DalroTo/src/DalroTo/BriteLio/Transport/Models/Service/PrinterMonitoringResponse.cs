/*
 * Monitoring snapshot of one printer: model, name, location, status text and a warning list that
 * starts null.
 */
namespace DalroTo.BriteLio.Transport.Models.Service
{
	using System.Collections.Generic;

	public class PrinterMonitoringResponse : ModelBase
	{
		public string Model { get; set; }
		public string Name { get; set; }
		public string Location { get; set; }
		public string Status { get; set; }
		public List<string> Warning { get; set; }
	}
}
