/*
 * Extension helpers that prepare printer lists for saving. AddPrinters is the main path: it drops
 * null entries, gives new printers free PrnUIdx values, makes their names unique, appends them to
 * the saved printers, fills missing PnP ID, model, manufacturer and USB serial from discovered or
 * connected devices, and assigns CUPS drivers under the Fennovio theme. Most helpers mutate the
 * printer objects they receive and return the same sequence. Others convert a discovered printer
 * to an AddPrinter, update a saved printer's SNMP settings and compute the next printer ID.
 */
using System.ComponentModel.DataAnnotations;
using BriteLio.Common;
using BriteLio.Common.Extensions;
using BriteLio.Config.Data.Backend.Fennovio;
using BriteLio.Transport.Models.DiscoverPrinter;
using BriteLio.Transport.Models.Fennovio;
using BriteLio.Transport.Models.Printing;
using BriteLio.Transport.Models.SNMP;

namespace BriteLio.Config.Data.Commands.Printer;

public static class PrinterSaveCommandHelper
{
    /// <summary>
    /// Renames each input printer in place so it clashes neither with saved names nor with earlier
    /// inputs; each accepted name joins the set before the next printer is checked.
    /// </summary>
    public static IEnumerable<Transport.Models.Printing.Printer> NoDoubleNames(this IEnumerable<Transport.Models.Printing.Printer> inputPrinters, PrinterConfig savedData)
    {
        var existingNames = new HashSet<string>(savedData.Printers.Select(p => p.PrnName));

        foreach (var printer in inputPrinters)
        {
            printer.PrnName = GenerateUniqueName(printer.PrnName, existingNames);
            existingNames.Add(printer.PrnName);
        }

        return inputPrinters;
    }

    /// <summary>
    /// Example: with "Office" and "Office-1" taken, tries "Office-1", then returns "Office-2"; a
    /// free base name comes back unchanged.
    /// </summary>
    private static string GenerateUniqueName(string baseName, HashSet<string> existingNames)
    {
        var result = baseName;
        var i = 0;

        while (existingNames.Contains(result))
        {
            result = $"{baseName}-{++i}";
        }

        return result;
    }

    /// <summary>
    /// USB printers match connected devices by USB port, all others match discovered printers by
    /// IP. The Select is lazy, so updates happen when the result is enumerated.
    /// </summary>
    public static IEnumerable<Transport.Models.Printing.Printer> AddPnpId(this IEnumerable<Transport.Models.Printing.Printer> printers,
        IEnumerable<DiscoveredPrinter> networkPrinters, IEnumerable<ConnectedUsbPrinter> usbPrinter)
    {
        return printers.Select(printer => printer.Address.Backend == BackendType.Usb
            ? printer.UpdateUsbPrinter(usbPrinter)
            : printer.UpdateNetworkPrinter(networkPrinters));
    }


    /// <summary>
    /// Fills only blank fields, each from the first matching device with a non-blank value;
    /// existing values are never overwritten, and a blank field with no match becomes null.
    /// </summary>
    static Transport.Models.Printing.Printer UpdateUsbPrinter(this Transport.Models.Printing.Printer printer, IEnumerable<ConnectedUsbPrinter> usbPrinter)
    {
        var matching = usbPrinter.Where(usb => usb.Device.Equals(printer.Address.UsbPort)).ToList();

        printer.PnPID = string.IsNullOrWhiteSpace(printer.PnPID)
            ? matching.Select(usb => usb.Ieee1284).FirstOrDefault(s => !string.IsNullOrWhiteSpace(s))
            : printer.PnPID;

        printer.Model = string.IsNullOrWhiteSpace(printer.Model)
            ? matching.Select(usb => usb.Model).FirstOrDefault(s => !string.IsNullOrWhiteSpace(s))
            : printer.Model;

        printer.Manufacturer = string.IsNullOrWhiteSpace(printer.Manufacturer)
            ? matching.Select(usb => usb.Manufacturer).FirstOrDefault(s => !string.IsNullOrWhiteSpace(s))
            : printer.Manufacturer;

        printer.Address.UsbSerial = string.IsNullOrWhiteSpace(printer.Address.UsbSerial)
            ? matching.Select(usb => usb.Serial).FirstOrDefault(s => !string.IsNullOrWhiteSpace(s))
            : printer.Address.UsbSerial;

        return printer;
    }

    /// <summary>
    /// Same filling rule as for USB, matching discovered printers whose IP equals Address.Computer;
    /// the USB serial is left alone.
    /// </summary>
    static Transport.Models.Printing.Printer UpdateNetworkPrinter(this Transport.Models.Printing.Printer printer, IEnumerable<DiscoveredPrinter> networkPrinter)
    {
        var matching = networkPrinter.Where(usb => usb.IP.Equals(printer.Address.Computer)).ToList();

        printer.PnPID = string.IsNullOrWhiteSpace(printer.PnPID)
            ? matching.Select(usb => usb.Ieee1284).FirstOrDefault(s => !string.IsNullOrWhiteSpace(s))
            : printer.PnPID;

        printer.Model = string.IsNullOrWhiteSpace(printer.Model)
            ? matching.Select(usb => usb.Model).FirstOrDefault(s => !string.IsNullOrWhiteSpace(s))
            : printer.Model;

        printer.Manufacturer = string.IsNullOrWhiteSpace(printer.Manufacturer)
            ? matching.Select(usb => usb.Manufacturer).FirstOrDefault(s => !string.IsNullOrWhiteSpace(s))
            : printer.Manufacturer;

        return printer;
    }

    public static IEnumerable<Transport.Models.Printing.Printer> AddCupsDriver(this IEnumerable<Transport.Models.Printing.Printer> printers, IFennovioDriverBackend driverBackend)
    {
        // Drivers are assigned only under the Fennovio theme. Other themes get the printers back
        // untouched.
        if (Global.THEME != Theme.Fennovio)
        {
            return printers;
        }

        // Loaded once and shared by every printer in the lazy Select below.
        var drivers = driverBackend.LoadData().ToArrayOptimized();

        return printers.Select(printer =>
        {
            if (string.IsNullOrWhiteSpace(printer.CupsDriver))
            {
                // First throws InvalidOperationException if the mapping yields no driver.
                printer.CupsDriver = driverBackend.GetMappedPrinterdriver(drivers, printer).First()
                    .Driver;
            }

            return printer;
        });
    }

    /// <summary>
    /// Picks the target by the given printer's PrnUIdx, else by Id unless it is -1, else by Name;
    /// First throws if the chosen key matches nothing. With none set, nothing changes. Only
    /// SnmpConfig is replaced.
    /// </summary>
    public static PrinterConfig UpdatePrinter(this PrinterConfig printerConfig, CompositSetPrinter compositPrinter)
    {
        Transport.Models.Printing.Printer? printerToBeUpdated = null;

        if (compositPrinter.Printer != null)
        {
            printerToBeUpdated = printerConfig.Printers.First(x => x.PrnUIdx == compositPrinter.Printer.PrnUIdx);
        }
        else if (compositPrinter.Id != -1)
        {
            printerToBeUpdated = printerConfig.Printers.First(x => x.PrnUIdx == compositPrinter.Id);
        }
        else if (compositPrinter.Name != null)
        {
            printerToBeUpdated = printerConfig.Printers.First(x => x.PrnName == compositPrinter.Name);
        }

        if (printerToBeUpdated != null)
        {
            printerToBeUpdated.SnmpConfig = compositPrinter.Snmpconfig;
        }

        return printerConfig;
    }

    /// <summary>
    /// Assigns each printer lacking PrnUIdx an ID used neither by saved printers nor by inputs that
    /// already carry one; an input whose preset ID is already saved raises ValidationException.
    /// </summary>
    public static IEnumerable<Transport.Models.Printing.Printer> SetPrnUidIfNotSet(this IEnumerable<Transport.Models.Printing.Printer> printers, PrinterConfig data)
    {
        List<Transport.Models.Printing.Printer> savedPrinters = data.Printers.ToList();
        // Saved printers without an ID count as using 1.
        IEnumerable<int> allUsedUids = savedPrinters.Select(p => p.PrnUIdx ?? 1).Unique(p => p);

        // The range 1 to saved count plus input count always leaves enough free IDs. Example:
        // saved IDs {1,3} and two new printers without IDs give range 1..4, minus {1,3}, so 2 and
        // 4.
        IEnumerable<int> freePrnUids = Enumerable.Range(1,
                allUsedUids.Count() + printers.Count())
            .Except(allUsedUids)
            .Except(printers.Where(p => p.PrnUIdx != null).Select(p => p.PrnUIdx!.Value));

        foreach (var printer in printers)
        {
            if (printer.PrnUIdx == null)
            {
                // freePrnUids is lazy, so each First re-runs the query and skips IDs given earlier
                // in this loop; in the example the first printer gets 2, the second 4.
                printer.PrnUIdx = freePrnUids.First();
                savedPrinters.Add(printer);
                continue;
            }

            if (allUsedUids.Any(id => id == printer.PrnUIdx))
            {
                throw new ValidationException("ERROR_PRINTER_NOT_UNIQUE_UIDX");
            }
        }

        return printers;
    }

    /// <summary>
    /// Non-USB discoveries become LPD addresses on the discovered IP with TCP port 9100; USB
    /// discoveries put the IP value into UsbPort. PrnUIdx stays null so SetPrnUidIfNotSet can
    /// assign one.
    /// </summary>
    public static AddPrinter ToAddPrinter(this DiscoveredPrinter discovered, bool autoadded = true, bool isNew = true)
    {
        AddPrinter newPrinter = new()
        {
            PrnUIdx = null,
            PrnName = discovered?.Name,
            DrvName = GetDriverName(discovered?.Manufacturer, discovered?.Model),
            Manufacturer = discovered.Manufacturer,
            Model = discovered.Model,
            Address = discovered.Type != BackendType.Usb
                ? new PrinterAddress
                {
                    Computer = discovered.IP,
                    Backend = BackendType.Lpd,
                    TcpPort = 9100
                }
                : new PrinterAddress
                {
                    UsbPort = discovered.IP,
                    Backend = BackendType.Usb
                },
            PnPID = discovered.Ieee1284,
            AutomaticAdded = autoadded,
            New = isNew
        };

        return newPrinter;
    }

    /// <summary>
    /// Example: "Maker" and "M1" give "Maker M1"; only one present gives that one; both null or
    /// empty give "".
    /// </summary>
    public static string GetDriverName(string manufacturer, string model)
    {
        if (!string.IsNullOrEmpty(model) && !string.IsNullOrEmpty(manufacturer))
        {
            return manufacturer + " " + model;
        }

        if (!string.IsNullOrEmpty(model))
        {
            return model;
        }

        if (!string.IsNullOrEmpty(manufacturer))
        {
            return manufacturer;
        }

        return "";
    }

    public static List<Transport.Models.Printing.Printer> AddPrinters(this IEnumerable<AddPrinter> printers, PrinterConfig config, Manager.Interfaces.IFindPrinterManager findPrinterManager,
        Manager.Interfaces.IUsbPrinterManager usbPrinterManager, IFennovioDriverBackend fennovioBackend)
    {
        var nonNullPrinters = printers.Where(p => p != null);
        var networkPrinters = findPrinterManager.GetPrintersOnly();
        var usbPrinters = usbPrinterManager.GetData()?.Printers ?? Enumerable.Empty<ConnectedUsbPrinter>();
        // IDs are assigned before names are deduplicated, and both steps touch only the new
        // printers.
        var newDevices = nonNullPrinters.SetPrnUidIfNotSet(config).NoDoubleNames(config).ToList();

        // PnP and driver filling runs over the concatenated list, so saved printers with blank
        // fields are enriched too.
        return config.Printers.Concat(newDevices)
            .AddPnpId(networkPrinters, usbPrinters)
            .AddCupsDriver(fennovioBackend)
            .ToList();
    }

    /// <summary>
    /// Returns one above the highest saved PrnUIdx (unset counts as 0), or the auto-add LastID if
    /// larger; with no saved printers it returns 1 whatever LastID is. Example: IDs {2,5} and
    /// LastID 4 give 6; LastID 9 gives 9.
    /// </summary>
    public static int GetHighestPrinterId(PrinterConfig printerConf, DiscoverConfig discoverConf)
    {
        if (!printerConf.Printers.Any())
        {
            return 1;
        }

        int max = printerConf.Printers.Select(p => p.PrnUIdx ?? 0).Max() + 1;
        int id = discoverConf.AutoAddServiceSettings.LastID;

        return max < id ? id : max;
    }
}
