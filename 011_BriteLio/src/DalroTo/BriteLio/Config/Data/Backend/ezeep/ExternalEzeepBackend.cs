/*
 * Persists EzeepConfig as JSON at the EzeepConfigPath setting; all loading and saving comes from
 * the shared JSON backend base.
 */
using DalroTo.BriteLio.Common.Hosting;
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Common.Sections;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Transport.Models.Ezeep;

namespace DalroTo.BriteLio.Config.Data.Backend.ezeep
{
    public class ExternalEzeepBackend : JsonDataBackendBase<EzeepConfig>, IExternalEzeepBackend
    {
        public ExternalEzeepBackend(ILogService logService, IFileSystem fileSystem, ISettings settings)
            : base(logService, fileSystem, settings.EzeepConfigPath)
        {
        }
    }
}
