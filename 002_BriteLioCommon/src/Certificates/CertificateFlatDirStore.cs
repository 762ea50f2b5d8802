/*
 * Keeps certificates as files in one flat directory, each file named by the certificate's
 * fingerprint and holding its raw bytes. Add and Remove skip certificates whose fingerprint is
 * null or blank, because that name is the only key. List reads every file back through the
 * converter. The file system and converter are injected, and the protected virtual hooks let a
 * subclass change how files are listed, named, written or parsed.
 */
using BriteLio.Common.Hosting;
using System.Linq;

namespace BriteLio.Common.Certificates
{
    public class CertificateFlatDirStore : ICertificateStore
    {
        private readonly string _dir;
        private readonly IFileSystem _fs;
        private readonly ICertificateConverter _conv;

        public string Name { get; set; } = nameof(CertificateFlatDirStore);


        public CertificateFlatDirStore(string dir, IFileSystem fs, ICertificateConverter conv)
        {
            _dir = dir;
            _fs = fs;
            _conv = conv;
        }

        public void Add(params ICertificate[] certs)
        {
            // A null entry is skipped as well, since cert?.Fingerprint yields null for it.
            foreach (var cert in certs)
                if (!string.IsNullOrWhiteSpace(cert?.Fingerprint))
                    AddCert(cert);
        }

        public void Remove(params ICertificate[] certs)
        {
            foreach (var cert in certs)
                if (!string.IsNullOrWhiteSpace(cert?.Fingerprint))
                    RemoveCert(cert);
        }

        public ICertificate[] List()
            => ListFiles()
                .Select(LoadCertInfo)
                .Where(certInfo => certInfo != null)
                .ToArray();

        /// <summary>
        /// The "*" pattern returns every file, so a file not written by this store is still handed
        /// to LoadCertInfo.
        /// </summary>
        protected virtual string[] ListFiles() => _fs.GetFiles(_dir, "*");

        /// <summary>
        /// Writing to the same fingerprint again overwrites the existing file, so adding a
        /// duplicate leaves one file.
        /// </summary>
        protected virtual void AddCert(ICertificate cert)
            => _fs.WriteAllBytes(GetPath(cert), cert.Bytes);

        protected virtual void RemoveCert(ICertificate cert)
            => _fs.DeleteIfExists(GetPath(cert));

        protected virtual string GetPath(ICertificate cert)
            => _fs.PathCombine(_dir, cert.Fingerprint);

        protected virtual ICertificate LoadCertInfo(string path)
        {
            // A file can vanish between listing and reading; it then yields null, which List
            // filters out.
            if (!_fs.FileExists(path))
                return null;

            // The converter may return null for unreadable bytes; the ?. chain carries that null
            // through to the check below.
            var certs = _conv.TryConvert(_fs.ReadAllBytes(path))?
                    .ToList()
                    .Where(c => !string.IsNullOrWhiteSpace(c.Fingerprint));

            // Only the first certificate with a fingerprint is kept, so for a file holding a
            // chain, the later certificates are dropped from List.
            return certs != null && certs.Any() ? certs.First() : null;
        }
    }
}
