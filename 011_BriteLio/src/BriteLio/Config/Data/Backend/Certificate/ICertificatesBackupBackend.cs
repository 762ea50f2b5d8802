/*
 * Data backend for ConfigurationBackup; it adds no members to IDataBackend.
 */
using BriteLio.Transport.Models.Maintenance;

namespace BriteLio.Config.Data.Backend.Certificate
{
    public interface ICertificatesBackupBackend : IDataBackend<ConfigurationBackup>
    {
    }
}
