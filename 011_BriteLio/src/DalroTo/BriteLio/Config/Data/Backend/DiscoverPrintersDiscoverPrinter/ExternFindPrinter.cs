/*
 * Supplies discovered network printers as a DiscoverConfig, using the host's Bonjour printer query
 * parsed by AvahiPrinterFilter. GetData returns the cached printers when there are any. Otherwise
 * it queries the host with true and does not write the result back to the cache. GetDataNoCache
 * queries with false and refreshes the shared IPrinterCache from the result. SetData does nothing.
 */
using System.Linq;
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Config.Data.Backend.DiscoverPrinter;
using DalroTo.BriteLio.Config.Data.Backend.FindPrinter;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Transport.Models.DiscoverPrinter;

namespace DalroTo.BriteLio.Config.Data.Backend.DiscoverPrintersDiscoverPrinter
{
  public class ExternFindPrinter : DataBackendBase<DiscoverConfig>, IExternFindPrinter
  {
    private enum L { GetData }
    private readonly IHost _host;
    private readonly ILogHandler _log;
    private readonly ISettings _settings;
    private readonly IPrinterCache _cache;

    public ExternFindPrinter(IHost host, ILogService _logsrv, ISettings settings, IPrinterCache cache)
    {
      _host = host;
      _settings = settings;
      _cache = cache;
      _log = _logsrv.GetHandler<ExternFindPrinter>(this);
    }

    protected override DiscoverConfig GetData()
    {
      var printers = _cache.Get().ToArray();
      if (printers.Any())
      {
        return new DiscoverConfig { Printers = printers };
      }
      // This is reached only when the cache is empty. A null or empty reply gives a config with no
      // printers set.
      var rawprinters = _host.GetBonjourPrinter(true);
      if (string.IsNullOrEmpty(rawprinters))
      {
        return new DiscoverConfig();
      }
      printers = AvahiPrinterFilter.Filter(rawprinters);
      _log.Write(L.GetData, $"got extern printers {printers.Count()}");
      return new DiscoverConfig { Printers = printers };
    }

    public DiscoverConfig GetDataNoCache()
    {
      var rawprinters = _host.GetBonjourPrinter(false);
      
      // An empty reply clears the cache explicitly, because Update ignores empty lists and would
      // keep printers that are no longer seen.
      if (string.IsNullOrEmpty(rawprinters))
      {
        _cache.Clean();
        return new DiscoverConfig();
      }

      var printers = AvahiPrinterFilter.Filter(rawprinters).ToList();
      _log.Write(L.GetData, $"got extern printers {printers.Count()}");
      _cache.Update(printers);
      return new DiscoverConfig { Printers = printers };
    }

    protected override void SetData(DiscoverConfig data)
    {
    }
  }
}
