/*
 * Maps a PrinterViewModel onto a transport Printer. It copies name, ID and driver, and builds a
 * PrinterAddress from the backend, computer, ports and queue. The overloads differ only in the
 * SNMP config, which is either passed in or left null. A null model gives null, and RevisionHash
 * is not carried over.
 */
using DalroTo.BriteLio.Powershell.Models;
using BriteLio.Transport.Models.Printing;
using BriteLio.Transport.Models.SNMP;

namespace DalroTo.BriteLio.Powershell.Extensions
{
    public static class PrinterViewModelExtension
    {
        /// <summary>
        /// snmp is attached as given, so passing null matches the one-argument overload.
        /// </summary>
        public static Printer ConvertToPrinter(this PrinterViewModel model, SnmpPrinterConfig snmp)
        {
            if (model !=  null)
            {
                return new Printer()
                {
                    PrnName = model.Name,
                    PrnUIdx = model.Id,
                    DrvName = model.Driver,
                    SnmpConfig = snmp,
                    Address = new PrinterAddress()
                    {
                        Backend = model.Backend,
                        Computer = model.Computer,
                        TcpPort = model.TcpPort,
                        UsbPort = model.UsbPort,
                        Queue = model.Queue
                    }
                };
            }
            return null;
        }

        /// <summary>
        /// Same mapping, with SnmpConfig set to null.
        /// </summary>
        public static Printer ConvertToPrinter(this PrinterViewModel model)
        {
            if (model !=  null)
            {
                return new Printer()
                {
                    PrnName = model.Name,
                    PrnUIdx = model.Id,
                    DrvName = model.Driver,
                    SnmpConfig = null,
                    Address = new PrinterAddress()
                    {
                        Backend = model.Backend,
                        Computer = model.Computer,
                        TcpPort = model.TcpPort,
                        UsbPort = model.UsbPort,
                        Queue = model.Queue
                    }
                };
            }
            return null;
        }
    }
}
