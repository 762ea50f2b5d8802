/*
 * Stands in for SNMP monitoring by returning fixed sample data. Both MonitorPrinter overloads
 * ignore the address and config and return the same debug response, while RequestPrinter returns a
 * fixed printer description.
 */
using System.Collections.Generic;

namespace DalroTo.BriteLio.Config.Data.Backend.Monitoring
{
	using DalroTo.BriteLio.Transport.Models.Service;
	using DalroTo.BriteLio.Transport.Models.SNMP;
	using System;

	public class ExternalSnmpMonitoringBackendMock : SNMP.IExternalSnmpMonitoringBackend
	{
		public PrinterMonitoringResponse MonitorPrinter(string ip, SnmpPrinterConfig snmpConfig)
		{
			return this.CreatePrinterMonitoringResponse();
		}

		public PrinterMonitoringResponse MonitorPrinter(string ip, SnmpGlobalConfig snmpConfig)
		{
			return this.CreatePrinterMonitoringResponse();
		}

		public FindPrinterInfo RequestPrinter(string ip, BaseManagerSnmpConfig snmpConfig)
		{
			return this.CreateFindPrinterInfo();
		}

		/// <summary>
		/// A new object is built on every call, so a caller changing the Warning list does not
		/// affect later responses.
		/// </summary>
		public PrinterMonitoringResponse CreatePrinterMonitoringResponse()
		{
			return new PrinterMonitoringResponse()
			{
				Location = "sample debug",
				Model = "sample model debug",
				Name = "sample name debug",
				Status = "ONLINE/DEBUG",
				Warning = new List<string> { "debug warning" }
			};
		}

		private FindPrinterInfo CreateFindPrinterInfo()
		{
			// Both timestamps come from local time rather than UTC, and each is read separately.
			return new FindPrinterInfo()
			{
				Manufacturer = "Samsung Ink. ...",
				Model = "Hot Printer One",
				FoundAt = DateTime.Now,
				RefreshedAt = DateTime.Now
			};
		}
	}
}
