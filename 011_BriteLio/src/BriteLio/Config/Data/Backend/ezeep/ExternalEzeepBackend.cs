/*
 * Reads and writes the ezeep configuration as JSON at the ezeep config path from settings,
 * entirely through JsonDataBackendBase.
 */
using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.Ezeep;

namespace BriteLio.Config.Data.Backend.ezeep
{

  public class ExternalEzeepBackend : JsonDataBackendBase<EzeepConfig>, IExternalEzeepBackend
  {

    public ExternalEzeepBackend(ILogService logService, IFileSystem fileSystem, ISettings settings)
      : base(logService, fileSystem, settings.EzeepConfigPath) { }
  }
}
