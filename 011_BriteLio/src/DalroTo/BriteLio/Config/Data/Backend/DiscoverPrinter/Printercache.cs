/*
 * Holds the latest discovery results keyed by printer IP, with one lock object guarding every
 * access so readers never see the dictionary while it is being changed. Update swaps in a new
 * result set. Get copies the entries into fresh DiscoveredPrinter objects. Clean empties the map.
 */
using System.Collections.Generic;
using System.Linq;
using DalroTo.BriteLio.Common.Extensions;
using DalroTo.BriteLio.Transport.Models.DiscoverPrinter;
using DalroTo.BriteLio.Transport.Models.SNMP;

namespace DalroTo.BriteLio.Config.Data.Backend.DiscoverPrinter
{
  public class Printercache : IPrinterCache
  {
    /// <summary>
    /// The key is the printer's IP address. The value holds its name, manufacturer, model and the
    /// time it was found.
    /// </summary>
    private Dictionary<string, FindPrinterInfo> _Cache = new Dictionary<string, FindPrinterInfo>();
    private object Lock = new object();

    // returns all cached printers as a list
    public List<DiscoveredPrinter> Get()
    {
      var retVal = new List<DiscoveredPrinter>();
      lock (Lock)
      {
        foreach (var cacheEntry in _Cache)
        {
          retVal.Add(new DiscoveredPrinter()
          {
            Name = cacheEntry.Value.Name,
            IP = cacheEntry.Key,
            Manufacturer = cacheEntry.Value.Manufacturer,
            Model = cacheEntry.Value.Model,
            Date = cacheEntry.Value.FoundAt
          });
        }
      }
      return retVal;
    }

    // gets all infos of printer with given ip
    FindPrinterInfo IPrinterCache.GetPrinter(string ip)
    {
      lock (Lock)
      {
        return _Cache.ContainsKey(ip) ? _Cache[ip] : null;
      }
    }

    // updates cache with new printerinfos
    public void Update(List<DiscoveredPrinter> printers)
    {
      // A null or empty list returns early, so a scan that finds nothing leaves the earlier
      // entries in place. Clean is the only way to empty the cache.
      if (printers == null || !printers.Any())
      {
        return;
      }
      lock (Lock)
      {
        // IPs missing from the new list are removed before each printer goes to AddOrUpdate. For
        // example, a cache of {A,B} and a list of {B,C} drops A, then passes B and C.
        var deletedKeys = _Cache.Keys.Except(printers.Select(p => p.IP)).ToList();
        foreach (var key in deletedKeys) { _Cache.Remove(key); }
        foreach (var p in printers) { _Cache.AddOrUpdate(p.IP, p.ToFindPrinterInfo()); }
      }
    }

    public void Clean()
    {
      lock (Lock)
      {
        _Cache.Clear();
      }
    }
  }
}
