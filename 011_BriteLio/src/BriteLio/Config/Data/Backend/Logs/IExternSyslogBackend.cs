/*
 * External backend that applies LogConfig; it declares no members of its own.
 */
using BriteLio.Transport.Models.Maintenance;

namespace BriteLio.Config.Data.Backend.Logs
{
    public interface IExternSyslogBackend : IExternalDataBackend<LogConfig>
    {
    }
}
