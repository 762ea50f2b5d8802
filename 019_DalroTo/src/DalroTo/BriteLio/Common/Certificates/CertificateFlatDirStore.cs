/*
 * Keeps certificates as files in one flat directory, each named by its fingerprint and holding the
 * certificate's raw bytes. Add and Remove skip null certificates and blank fingerprints. List
 * turns every file back into a certificate through the converter and drops any file it cannot
 * read.
 */
using System.Collections.Generic;
using System.Linq;
using DalroTo.BriteLio.Common.Hosting;

namespace DalroTo.BriteLio.Common.Certificates
{
    internal class CertificateFlatDirStore : ICertificateStore
    {
        private readonly string _dir;
        private readonly IFileSystem _fs = null;
        private readonly ICertificateConverter _conv = null;

        public string Name { get; set; } = "CertificateFlatDirStore";

        public CertificateFlatDirStore(string dir, IFileSystem fs, ICertificateConverter conv)
        {
            _dir = dir;
            _fs = fs;
            _conv = conv;
        }

        public void Add(params ICertificate[] certs)
        {
            foreach(ICertificate c in certs)
            {
                if(!string.IsNullOrWhiteSpace(c?.Fingerprint))
                {
                    AddCert(c);
                }
            }
        }

        public void Remove(params ICertificate[] certs)
        {
            foreach(ICertificate c in certs)
            {
                if(!string.IsNullOrWhiteSpace(c?.Fingerprint))
                {
                    RemoveCert(c);
                }
            }
        }

        public ICertificate[] List()
        {
            return ListFiles().Select(LoadCertInfo).Where(certInfo => certInfo != null).ToArray();
        }

        protected virtual string[] ListFiles()
        {
            return _fs.GetFiles(_dir, "*");
        }

        protected virtual void AddCert(ICertificate cert)
        {
            _fs.WriteAllBytes(GetPath(cert), cert.Bytes);
        }

        protected virtual void RemoveCert(ICertificate cert)
        {
            _fs.DeleteIfExists(GetPath(cert));
        }

        /// <summary>
        /// The fingerprint is the only key, so add, remove and lookup of one certificate all use
        /// the same file name.
        /// </summary>
        protected virtual string GetPath(ICertificate cert)
        {
            return _fs.PathCombine(_dir, cert.Fingerprint);
        }

        /// <summary>
        /// Converts with an empty password, keeping any key and accepting any format. A missing
        /// file, a failed conversion (TryConvert returns null) or a result with no fingerprinted
        /// certificate gives null, which List filters out. Only the first usable certificate in a
        /// file is returned.
        /// </summary>
        protected virtual ICertificate LoadCertInfo(string path)
        {
            if(!_fs.FileExists(path))
            {
                return null;
            }
            var certs = _conv.TryConvert(_fs.ReadAllBytes(path), string.Empty, true, CertificateFormat.Any)?.ToList()?.Where(c => !string.IsNullOrWhiteSpace(c.Fingerprint));
            return certs != null && certs.Any() ? certs.First() : null;
        }
    }

}
