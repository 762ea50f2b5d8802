/*
 * JSON-file backend for the ezeep config at the settings path, deserialising with Newtonsoft. It
 * refuses to write any config that shares a server address or the client id with a freshly
 * constructed EzeepConfig.
 */
using Newtonsoft.Json;
using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.Ezeep;

namespace BriteLio.Config.Data.Backend.ezeep
{  
  public class InternEzeepBackend : JsonDataBackendBase<EzeepConfig>, IInternEzeepBackend
  {
    public InternEzeepBackend (ILogService logService, IFileSystem fileSystem, ISettings settings)
        : base(logService, fileSystem, settings.EzeepConfigPath) { } 

    protected override EzeepConfig GetData()
    {
      return JsonConvert.DeserializeObject<EzeepConfig>(GetFileText());
    }

    protected override void SetData(EzeepConfig data)
    {
      EzeepConfig initEzeepConfig = new EzeepConfig();

      // The non-short-circuit | evaluates all four Equals calls. A match on any single field skips
      // the write, so custom servers with the default ClientId are not saved.
      var matchesDefault =
        initEzeepConfig.ConnServer.Equals(data.ConnServer) |
        initEzeepConfig.AuthServer.Equals(data.AuthServer) |
        initEzeepConfig.PrintingServer.Equals(data.PrintingServer) |
        initEzeepConfig.ClientId.Equals(data.ClientId);

      if (matchesDefault)
      {
        return;
      }

      base.SetData(data);
    }
  }
}
