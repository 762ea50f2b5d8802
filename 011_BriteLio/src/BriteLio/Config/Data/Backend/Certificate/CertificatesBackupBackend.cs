/*
 * Converts the certificate store into a backup object and back again. Reading lists every stored
 * certificate and keeps each one that has both bytes and a fingerprint, copying those two values
 * into a backup entry. Writing empties the store and then imports each backed-up certificate whose
 * byte array is not empty.
 */
using System.Linq;
using BriteLio.Common.Certificates;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.Maintenance;

namespace BriteLio.Config.Data.Backend.Certificate
{ 
    public class CertificatesBackupBackend : DataBackendBase<ConfigurationBackup>, ICertificatesBackupBackend
    {
        protected readonly ICertificateLoader CertLoader;

        public CertificatesBackupBackend(ICertificateLoader certLoader)
        {
            CertLoader = certLoader;
        }

        protected override ConfigurationBackup GetData()
        {
            // The anonymous pair keeps each source certificate next to its backup copy, but only
            // the copy passes the final Select. The Where drops entries whose bytes or fingerprint
            // are null, so a certificate without a fingerprint is never backed up.
            var certificateBackups = CertLoader.Store
                                 .List()
                                 .Select(cert => new
                                 {
                                     cert,
                                     backup = new CertificateBackup
                                     {
                                         Bytes = cert.Bytes,
                                         Thumbprint = cert.Fingerprint
                                     }
                                 })
                                 .Where(a => a.backup.Bytes != null && a.backup.Thumbprint != null)
                                 .Select(a => a.backup);

            return new ConfigurationBackup
            {

                Certificates = certificateBackups.ToArray()
            };
        }

        protected override void SetData(ConfigurationBackup data)
        {
            // Emptying the store first makes a restore replace the current set instead of merging
            // with it. Certificates that are not in the backup are gone afterwards, even if the
            // backup is empty.
            CertLoader.Store.Remove(CertLoader.Store.List());

            // Entries with a zero-length byte array are skipped and never imported.
            foreach (var backup in data.Certificates.Where(b => b.Bytes.Any()))
            {
                var importedCert = CertLoader.Import(backup.Bytes);

                if (importedCert.IsSuccess)
                {
                    CertLoader.Delete(importedCert.Ids);
                }
            }
        }
    }
    
}
