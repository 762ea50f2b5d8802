/*
 * Groups printer configuration, discovery settings, a 64-bit count and the connected USB printer
 * list into one data object with no logic of its own.
 */
using BriteLio.Transport.Models.DiscoverPrinter;
using System;

namespace BriteLio.Transport.Models.Printing
{
	public class AutoAddManagerConfig : ModelBase, ICloneable
	{
		public PrinterConfig      PrinterData    { get; set; }
		public DiscoverConfig      FindPrinterData { get; set; }
		public Int64               NewCount        { get; set; }
		public ConnectedUsbPrinters UsbPrinter             { get; set; }
	}
}
