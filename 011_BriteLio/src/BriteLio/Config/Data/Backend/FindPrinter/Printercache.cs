/*
 * Keeps an in-memory map from printer IP to discovered-printer info, with every read and write
 * guarded by one lock object. AddOrUpdate refreshes a single entry and keeps its first-seen time.
 * Update replaces the whole set with a scan result, and Get copies the entries out as new
 * DiscoveredPrinter objects. Clean empties the map.
 */
using BriteLio.Common.Extensions;
using BriteLio.Transport.Models.DiscoverPrinter;
using BriteLio.Transport.Models.SNMP;
using System.Linq;
using System.Collections.Generic;
using System;

namespace BriteLio.Config.Data.Backend.FindPrinter
{

  public class Printercache : IPrinterCache
  {
    private Dictionary<string, DiscoveredPrinterInfo> _Cache = new();
    private object Lock = new object();

    DiscoveredPrinterInfo IPrinterCache.GetNamedPrinter(string ip)
    {
      lock (Lock)
      {
        // An unknown IP gives null rather than an exception.
        return _Cache.ContainsKey(ip) ? _Cache[ip] : null;
      }
    }

    public void AddOrUpdate(DiscoveredPrinter data)
    {
      // Built outside the lock. Both timestamps start at now, and FoundAt is corrected below when
      // the IP is already cached.
      var info = new DiscoveredPrinterInfo
        {
          Manufacturer = data.Manufacturer,
          Model = data.Model,
          FoundAt = DateTime.UtcNow,
          RefreshedAt = DateTime.UtcNow
        };

      lock (Lock)
      {
        if (_Cache.ContainsKey(data.IP))
        {
          // Keeps the first-seen time. An entry found at 10:00 and refreshed at 10:05 keeps
          // FoundAt 10:00 with RefreshedAt 10:05.
          info.FoundAt = _Cache[data.IP].FoundAt;
          _Cache[data.IP] = info;
        }
        else
        {
          _Cache.Add(data.IP, info);
        }
      }
    }

    public List<DiscoveredPrinter> Get()
    {
      var result = new List<DiscoveredPrinter>();
      lock (Lock)
      {
        foreach (var cachedPrinter in _Cache)
        {
          // Date is the first-seen time, not the last refresh.
          result.Add(new()
          {
            Name = cachedPrinter.Value.Name,
            IP = cachedPrinter.Key,
            Manufacturer = cachedPrinter.Value.Manufacturer,
            Model = cachedPrinter.Value.Model,
            Date = cachedPrinter.Value.FoundAt
          });
        }
      }
      return result;
    }

    DiscoveredPrinterInfo IPrinterCache.GetPrinter(string ip)
    {
      lock (Lock)
      {
        return _Cache.ContainsKey(ip) ? _Cache[ip] : null;
      }
    }

    public void Update(List<DiscoveredPrinter> printers)
    {
      // A null or empty scan leaves the cache untouched instead of clearing it.
      if (printers == null || !printers.Any())
      {
        return;
      }

      lock (Lock)
      {
        var updated = printers.Select(p => p.IP);
        // The key list is materialised before removal, because removing from the dictionary while
        // enumerating Keys would throw. For example, cache {A,B} and scan [B,C] remove A, then B
        // is updated and C is added.
        var toRemove = _Cache.Keys.Except(updated).ToList();

        foreach (var removed in toRemove)
        {
          _Cache.Remove(removed);
        }

        foreach (var printer in printers)
        {
          _Cache.AddOrUpdate(printer.IP, printer.ToFindPrinterInfo());
        }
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
