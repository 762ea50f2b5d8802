/*
 * Backs up and restores the certificate store as a ConfigurationBackup. GetData snapshots each
 * stored certificate that has both bytes and a fingerprint. SetData empties the store, then
 * re-imports each backed-up certificate whose byte array is not empty.
 */
using System.Linq;
using DalroTo.BriteLio.Common.Certificates;
using DalroTo.BriteLio.Common.Extensions;
using DalroTo.BriteLio.Transport.Models.Backend;
using DalroTo.BriteLio.Transport.Models.Maintenance;

namespace DalroTo.BriteLio.Config.Data.Backend.Certificate
{
    public class CertificatesBackupBackend : DataBackendBase<ConfigurationBackup>, ICertificatesBackupBackend
    {
        protected readonly ICertificateLoader _certLoader;

        public CertificatesBackupBackend(ICertificateLoader certLoader)
        {
            this._certLoader = certLoader;
        }

        protected override ConfigurationBackup GetData()
        {
            // Entries lacking bytes or a fingerprint are dropped, so the backup holds only
            // certificates that can be re-imported and identified by thumbprint.
            var list = _certLoader.Store.List()
                .Select(cert =>
                {
                    var backup = new CertificateBackup { Bytes = cert.Bytes, Thumbprint = cert.Fingerprint };
                    return new { cert = cert, backup = backup };
                })
                .Where(a => a.backup.Bytes != null && a.backup.Thumbprint != null)
                .Select(a => a.backup);

            var result = new ConfigurationBackup { Certificates = list.ToArray() };

            return result;
        }

        protected override void SetData(ConfigurationBackup data)
        {
            // The whole store is cleared first, so the restored set replaces the existing
            // certificates rather than merging with them.
            _certLoader.Store.Remove(_certLoader.Store.List());

            // Certificates with an empty byte array are skipped. Certificates and each Bytes must
            // be non-null, because Any is called on them.
            var certs = data.Certificates.Where(b => b.Bytes.Any());

            foreach (var cert in certs)
            {
                var import = _certLoader.Import(cert.Bytes);

                if (import.IsSuccess)
                {
                    _certLoader.Delete(import.Ids);
                }
            }
        }
    }
}
