/*
 * Models printer discovery: a configuration that carries the list filter, auto-add settings
 * checked by a validation rule, and the discovered printers. Each printer can match a search text,
 * compare by base identity plus IP, and be converted into a printer info record. DiscoverFilter
 * holds the paging, sorting and visibility options.
 */
using System;
using System.Collections.Generic;
using BriteLio.Common.Attribute.Validation;
using BriteLio.Transport.Models.Printing;
using BriteLio.Transport.Models.SNMP;
using BriteLio.Transport.Translation;
using BriteLio.Transport.ValidationRules.FindPrinter;

namespace BriteLio.Transport.Models.DiscoverPrinter;

public class DiscoverConfig : ModelBase
{
    #region Properties

    public DiscoverFilter Filter { get; set; } = new();
    
    public int HiddenCount { get; set; }

    public bool IsActive { get; set; } = true;

    [ValidateByRule(typeof(IsAutoAddValid))]
    public AutoAddPrinterSettings AutoAddServiceSettings { get; set; } = new();

    public List<DiscoveredPrinter> Printers { get; set; } = new();

    #endregion
}

public class DiscoveredPrinter : ModelBase
{
    #region Constructors

    public DiscoveredPrinter()
    {
    }

    /// <summary>
    /// Sets only the name and IP; Manufacturer and Date keep their initial values, so Date is the
    /// local time of construction.
    /// </summary>
    public DiscoveredPrinter(string name, string ip)
    {
        Name = name;
        IP = ip;
    }

    #endregion

    #region Fields

    private static readonly string DefaultManufacturer = "";

    #endregion

    #region Properties

    public string Name { get; set; }

    public string Manufacturer { get; set; } = DefaultManufacturer;

    public string Model { get; set; }

    public string Ieee1284 { get; set; }

    public string UsbSerial { get; set; }

    public string IP { get; set; }

    public DateTime Date { get; set; } = DateTime.Now;

    public bool Hide { get; set; }

    public BackendType Type { get; set; }

    #endregion

    #region Methods

    public bool Contains(string searchText)
    {
        searchText = searchText.ToLower();

        var containsName = !string.IsNullOrWhiteSpace(Name) && Name.ToLower().Contains(searchText);
        var containsManufacturer = !string.IsNullOrWhiteSpace(Manufacturer) && Manufacturer.ToLower().Contains(searchText);
        var containsIp = !string.IsNullOrWhiteSpace(IP) && IP.ToLower().Contains(searchText);
            
        return containsName || containsManufacturer || containsIp;
    }

    public override bool Equals(object obj)
    {
        if (obj is not DiscoveredPrinter const_obj)
        {
            return false;
        }

        // Both the ModelBase equality and the IP must agree; the IPs are compared so that a null
        // IP on either side does not throw.
        return base.Equals(obj) && string.Equals(const_obj.IP, IP);
    }
    
    /// <summary>
    /// Objects equal under Equals are already equal under the base comparison, so reusing the base
    /// hash keeps hashing consistent while ignoring the IP.
    /// </summary>
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    /// <summary>
    /// Only the name, manufacturer, model and IEEE 1284 ID are copied; IP, serial, type and Hide
    /// are dropped. Both timestamps take the current UTC time rather than Date.
    /// </summary>
    public DiscoveredPrinterInfo ToFindPrinterInfo()
    {
        return new DiscoveredPrinterInfo
        {
            Name = Name,
            Manufacturer = Manufacturer,
            Model = Model,
            Ieee1284 = Ieee1284,
            FoundAt = DateTime.UtcNow,
            RefreshedAt = DateTime.UtcNow,
        };
    }

    #endregion
}

public class DiscoverFilter : ModelBase
{
    public int Index { get; set; }
    /// <summary>
    /// Defaults ask for 20 entries sorted by Name ascending, with ShowHidden and ForceBroadCast
    /// off.
    /// </summary>
    public int Count { get; set; } = 20;
    public string Search { get; set; }
    public string SortBy { get; set; } = "Name";
    public bool Ascend { get; set; } = true;
    public bool ShowHidden { get; set; }
    public bool ForceBroadCast { get; set; }
}
