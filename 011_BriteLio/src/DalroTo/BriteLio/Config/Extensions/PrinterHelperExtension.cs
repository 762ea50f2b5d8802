/*
 * Prepares printers before they join the saved printer configuration, and also applies SNMP
 * updates and builds driver names. AddPrinters chains the helpers: SetPrnUidIfNotSet gives each
 * new printer a numeric id, NoDoubleNames makes its name unique, AddPnpId fills a missing PnP id,
 * model and manufacturer from discovery results, and the list is appended to the configuration.
 * Most helpers change the printer objects in place and return the same sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalroTo.BriteLio.Common.Extensions;
using DalroTo.BriteLio.Config.Data.Manager;
using DalroTo.BriteLio.Config.Data.Manager.Interfaces;
using DalroTo.BriteLio.Transport.Models.DiscoverPrinter;
using DalroTo.BriteLio.Transport.Models.Service;

namespace DalroTo.BriteLio.Config.Extensions
{
    public static class PrinterHelperExtension
    {
        /// <summary>
        /// Deferred: names change only while the result is enumerated, and each new name joins the
        /// taken list, so two new printers named "HP" become "HP" and "HP-1" when no saved printer
        /// is called "HP".
        /// </summary>
        public static IEnumerable<Printer> NoDoubleNames(this IEnumerable<AddPrinter> printers, PrinterConfig data)
        {
            List<string> savedPrinterNames = data.Printers.Select(p => p.PrnName).ToList();
            return printers.Select(p =>
            {
                p.PrnName = GetUniqueName(p.PrnName, 0, savedPrinterNames);
                savedPrinterNames.Add(p.PrnName);
                return p;
            });
        }

        /// <summary>
        /// Tries name, then name-1, name-2 and so on; with "HP" and "HP-1" taken it returns "HP-2".
        /// The comparison is exact and case-sensitive.
        /// </summary>
        private static string GetUniqueName(string name, int i, IEnumerable<string> printers)
        {
            string newName = i > 0 ? string.Format("{0}-{1}", name, i) : name;
            if (printers.Any(p => p.Equals(newName)))
            {
                i++;
                return GetUniqueName(name, i, printers);
            }
            else
                return newName;
        }

        public static IEnumerable<AddPrinter> SetPrnUidIfNotSet(this IEnumerable<AddPrinter> printers, ServiceConfig data)
        {
            var dataTyped = data.PrinterConfig.Printers.ToList();
            // Saved printers without an id are counted as holding 1.
            var current = dataTyped.Select(p => p.PrnUIdx ?? 1).Unique(p => p);
            // The range 1..(distinct used ids + new printers) leaves at least one free id per new
            // printer; with saved ids 1 and 3 and two new printers it is 1..4, leaving 2 and 4
            // free.
            var missing = Enumerable.Range(1, current.Count() + printers.Count()).Except(current);
            // New printers that already have an id also count as used.
            dataTyped.AddRange(printers.Where(p => p.PrnUIdx.HasValue));
            foreach (AddPrinter printer in printers)
            {
                if (!printer.PrnUIdx.HasValue)
                {
                    // missing is a deferred Except query, so it is evaluated again on every First
                    // call.
                    printer.PrnUIdx = missing.First();
                    dataTyped.Add(printer);
                }
            }
            return printers;
        }

        /// <summary>
        /// Matches the discovered IP against the USB port for USB printers and against the computer
        /// address otherwise; only empty fields are filled, each from the first match with a
        /// non-blank value.
        /// </summary>
        public static IEnumerable<Printer> AddPnpId(this IEnumerable<Printer> printers, IEnumerable<DiscoveredPrinter> fpm)
        {
            foreach (var printer in printers)
            {
                var identifier = printer.Address.Backend == BackendType.USB ? printer.Address.UsbPort : printer.Address.Computer;
                printer.PnPID = string.IsNullOrWhiteSpace(printer.PnPID) ? fpm.Where(p => p.IP.Equals(identifier)).Select(p => p.Ieee1284).FirstOrDefault(s => !String.IsNullOrWhiteSpace(s)) : printer.PnPID;
                printer.Model = string.IsNullOrWhiteSpace(printer.Model) ? fpm.Where(p => p.IP.Equals(identifier)).Select(p => p.Model).FirstOrDefault(s => !String.IsNullOrWhiteSpace(s)) : printer.Model;
                printer.Manufacturer = string.IsNullOrWhiteSpace(printer.Manufacturer) ? fpm.Where(p => p.IP.Equals(identifier)).Select(p => p.Manufacturer).FirstOrDefault(s => !String.IsNullOrWhiteSpace(s)) : printer.Manufacturer;
            }
            return printers;
        }

        /// <summary>
        /// Looks the printer up by the embedded printer's id, else by Id unless it is -1, else by
        /// name; First throws InvalidOperationException when the chosen key matches no printer.
        /// </summary>
        public static PrinterConfig UpdatePrinter(this PrinterConfig printerconfig, BriteLio.Transport.Models.SNMP.CompositSetPrinter composit)
        {
            Printer printer = null;
            if (composit.Printer != null)
            {
                printer = printerconfig.Printers.First(x => x.PrnUIdx == composit.Printer.PrnUIdx);
            }
            else if (composit.Id != -1)
            {
                printer = printerconfig.Printers.First(x => x.PrnUIdx == composit.Id);
            }
            else if (composit.Name != null)
            {
                printer = printerconfig.Printers.First(x => x.PrnName == composit.Name);
            }
            if (printer != null)
            {
                printer.SnmpConfig = composit.Snmpconfig;
            }
            return printerconfig;
        }


        /// <summary>
        /// PrnUIdx stays null so SetPrnUidIfNotSet can assign one; anything not USB becomes a
        /// TCP/IP address on port 9100.
        /// </summary>
        public static AddPrinter ToAddPrinter(this DiscoveredPrinter discovered, bool autoadded = true, bool isNew = true)
        {
            return new AddPrinter
            {
                PrnName = discovered?.Name,
                DrvName = GetDriverName(discovered?.Manufacturer, discovered?.Model),
                PrnUIdx = null,
                Manufacturer = discovered.Manufacturer,
                Model = discovered.Model,
                PnPID = discovered.Ieee1284,

                Address = discovered.Type == BackendType.USB ? new PrinterAddress
                {
                    UsbPort = discovered.IP,
                    Backend = BackendType.USB
                } : new PrinterAddress
                {
                    Computer = discovered.IP,
                    Backend = BackendType.TCP_IP,
                    TcpPort = 9100
                },
                AutomaticAdded = autoadded,
                New = isNew
            };
        }

        /// <summary>
        /// Return "Manufacturer Model" if both are available, else which is available or "" if both are unavailable.
        /// </summary>
        public static string GetDriverName(string manufacturer, string model)
        {
            if (!string.IsNullOrEmpty(model) && !string.IsNullOrEmpty(manufacturer))
                return string.Format("{0} {1}", manufacturer, model);
            if (!String.IsNullOrEmpty(model))
                return model;
            if (!String.IsNullOrEmpty(manufacturer))
                return manufacturer;
            return "";
        }

        /// <summary>
        /// Ids are assigned before names because NoDoubleNames consumes SetPrnUidIfNotSet's result,
        /// and ToList runs the deferred renaming once before the printers are appended and the
        /// configuration is validated. Afterwards, discovered printers whose IP equals a new
        /// printer's computer address are made visible.
        /// </summary>
        public static void AddPrinters(this List<AddPrinter> printers, IServiceDataManager serviceManager, IFindPrinterManager findPrinterManager, Action<object> validateModel)
        {
            var addIps = printers.Select(p => p.Address.Computer).ToArray();
            var discovered = findPrinterManager.GetPrintersOnly();
            serviceManager.Action((action) =>
            {
                var numbered = Extensions.PrinterHelperExtension.NoDoubleNames(printers.SetPrnUidIfNotSet(action.Data), action.Data.PrinterConfig).ToList();
                action.Data.PrinterConfig.Printers = action.Data.PrinterConfig.Printers.Concat(numbered).AddPnpId(discovered).ToList();

                validateModel?.Invoke(action.Data);
            }, false);

            findPrinterManager.Action(action =>
            {
                foreach (var discoveredPrinter in action.Data.Printers)
                {
                    if (addIps.Contains(discoveredPrinter.IP))
                        discoveredPrinter.Hide = false;
                }
            }, false);
        }
    }
}
