/*
 * Serves the printer list from the shared printer cache whenever the cache holds entries, and
 * queries the host for Bonjour printers only when it is empty. Both read paths delegate parsing to
 * AvahiPrinterFilter. Only GetDataNoCache writes results back to the cache, and SetData ignores
 * its input.
 */
using BriteLio.Common.Logging;
using BriteLio.Config.Data.Backend.DiscoverPrinter;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.DiscoverPrinter;
using System.Linq;

namespace BriteLio.Config.Data.Backend.FindPrinter
{
    public class ExternalFindPrinter :
        DataBackendBase<DiscoverConfig>,
        IExternalFindPrinter
    {
        private readonly IHost _host;
        private readonly ILogHandler _log;
        private readonly ISettings _settings;
        private readonly IPrinterCache _cache;

        public ExternalFindPrinter(IHost host, ILogService _logsrv, ISettings settings,
            IPrinterCache cache)
        {
            _host = host;
            _settings = settings;
            _cache = cache;
            _log = _logsrv.GetHandler<ExternalFindPrinter>(this);
        }

        protected override DiscoverConfig GetData()
        {
            var buffer = _cache.Get().ToList(); // last result
            if (buffer.Any()) // return buffer
            {
                return new DiscoverConfig() { Printers = buffer };
            }

            // Reached only with an empty cache. The parsed result is returned without being
            // stored, so later calls query the host again until GetDataNoCache fills the cache.
            var result = _host.GetBonjourPrinters();

            if (string.IsNullOrEmpty(result))
            {
                return new DiscoverConfig();
            }

            buffer = AvahiPrinterFilter.Filter(result).ToList();

            _log.Information($"got extern printers {buffer.Count()}");

            return new DiscoverConfig() { Printers = buffer };
        }

        public DiscoverConfig GetDataNoCache()
        {
            // Empty host output clears the cache, so later GetData calls query the host instead of
            // returning earlier entries; otherwise the fresh list goes to Update.
            var avahiResult = _host.GetBonjourPrinters();
            if (string.IsNullOrEmpty(avahiResult))
            {
                _cache.Clean();
                return new DiscoverConfig();
            }

            var printer = AvahiPrinterFilter.Filter(avahiResult).ToList();
            _log.Information($"got extern printers {printer.Count}");
            _cache.Update(printer);
            return new DiscoverConfig() { Printers = printer };
        }

        protected override void SetData(DiscoverConfig data) { }

    }
}
