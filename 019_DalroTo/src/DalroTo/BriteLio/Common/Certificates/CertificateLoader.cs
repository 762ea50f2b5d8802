/*
 * Stages certificate files in a temp directory and moves their contents into an ICertificateStore.
 * Import(byte[]) writes the bytes to <tempDir>/<sha1>.tmpcert and continues with Import(id,
 * password). That overload reads the file back, converts it to the configured inner format, splits
 * the result by the injected comparer into certificates already stored and new ones, and adds only
 * the new ones. A staged file stays until Delete is called with its id, and ListUnconfirmed
 * reports the staged ids. Deploy looks up a stored certificate by fingerprint, converts it if its
 * format or key presence differs, optionally appends its issuer chain for PEM, and writes it to a
 * path.
 */
using System;
using Mono.Security.X509;
using System.Collections.Generic;
using System.Linq;
using DalroTo.BriteLio.Common.Extensions;
using DalroTo.BriteLio.Common.Hosting;
using DalroTo.BriteLio.Common.Logging;

namespace DalroTo.BriteLio.Common.Certificates
{
    internal class CertificateLoader : ICertificateLoader
    {
        private enum L
        {
            ImportFailed,
            UnlockUnconfirmedCertificate,
            Import,
            Import_Start,
            Import_Ready,
            Import_ConvertFailed,
            Import_NoData,
            Import_Failed,
        }
        enum PemStringType
        {
            Certificate = 0,
            RsaPrivateKey = 1,
            PrivateKey = 2
        }

        private readonly IFileSystem _fs;
        private readonly ILogHandler _log;
        private readonly string _tempDir;
        private readonly CertificateFormat _innerFormat;

        /// <summary>
        /// tempDir and every dependency must be non-null. innerFormat is the format every imported
        /// file is converted to before it reaches the store.
        /// </summary>
        public CertificateLoader(CertificateFormat innerFormat,
                         string tempDir,
                         IFileSystem fs,
                         ICertificateConverter conv,
                         ICertificateStore store,
                         ICerComparer comparer,
                         ILogService logsvc)
        {
            if (tempDir == null) throw new ArgumentNullException(nameof(tempDir));
            if (fs == null) throw new ArgumentNullException(nameof(fs));
            if (conv == null) throw new ArgumentNullException(nameof(conv));
            if (store == null) throw new ArgumentNullException(nameof(store));
            if (comparer == null) throw new ArgumentNullException(nameof(comparer));
            if (logsvc == null) throw new ArgumentNullException(nameof(logsvc));

            _fs = fs;
            _tempDir = tempDir;
            _innerFormat = innerFormat;
            _log = logsvc.GetHandler<CertificateLoader>(this);

            Converter = conv;
            Comparer = comparer;
            Store = store;
        }

        public ICertificateStore Store { get; }
        public ICertificateConverter Converter { get; }
        public ICerComparer Comparer { get; }
        /// <summary>
        /// Returns one id for each *.tmpcert file in the temp directory, derived from its path by
        /// GetImportId(string).
        /// </summary>
        public string[] ListUnconfirmed()
        {
            return _fs.GetFiles(_tempDir, "*.tmpcert").Select(GetImportId).ToArray();
        }
        /// <summary>
        /// The id is the SHA-1 of the content, so importing identical bytes again writes the same
        /// file. This first attempt uses an empty password, and the id in the result lets a caller
        /// repeat the import with Import(id, password).
        /// </summary>
        public ICertificateImport Import(byte[] bytes)
        {
            _log.Write(L.Import, new { length = bytes?.Length });
            var id = GetImportId(bytes);
            var p = GetImportPath(id);
            _fs.WriteAllBytes(p, bytes);
            return Import(id, string.Empty);
        }

        /// <summary>
        /// Errors become results: missing data, an empty conversion and any exception all return
        /// CertImport.Failed(id), each with its own log event.
        /// </summary>
        public ICertificateImport Import(string id, string password)
        {
            try
            {
                var p = GetImportPath(id);
                _log.Write(L.Import_Start, new { id, path = p });
                var data = Load(p);
                if (data == null)
                {
                    _log.Write(L.Import_NoData, p);
                    return CertImport.Failed(id);
                }

                var certs = Convert(data, password);
                if (certs == null || !certs.Any())
                {
                    _log.Write(L.Import_ConvertFailed, p);
                    return CertImport.Failed(id);
                }

                // Example: a file converts to three certificates and one equals a stored
                // certificate by Comparer. dupes is 1 and inserts is 2, both new ones are added,
                // and the result is Duplicate even though certificates were added. Intersect and
                // Except return distinct items, so equal certificates within one file are added
                // once.
                var storedcerts = Store.List();
                var dupes = certs
                    .Intersect(storedcerts, Comparer)
                    .ToArray();
                var inserts = certs
                    .Except(dupes, Comparer)
                    .ToArray();

                _log.Write(L.Import_Ready, new { p, dupes = dupes.Length, inserts = inserts.Length });

                if (inserts.Any())
                {
                    Store.Add(inserts);
                }

                return dupes.Any()
                    ? CertImport.Duplicate(id)
                    : CertImport.Success(id);
            }
            catch (Exception ex)
            {
                _log.Write(L.Import_Failed, ex);
                return CertImport.Failed(id);
            }
        }

        public void Delete(params string[] ids)
        {
            // A null ids array throws from ToList. Each id is mapped to its staged path and is not
            // checked against ListUnconfirmed.
            ids.ToList().ForEach(id =>
                _fs.DeleteIfExists(GetImportPath(id))
            );
        }

        public string Deploy(string fingerprint, string path, bool withKey, CertificateFormat format)
        {
            // A blank fingerprint throws ArgumentNullException and a blank path throws
            // ArgumentException.
            if (string.IsNullOrWhiteSpace(fingerprint))
                throw new ArgumentNullException(nameof(fingerprint));
            if (string.IsNullOrWhiteSpace(path))
                throw new ArgumentException(nameof(path));

            // The fingerprint must equal a stored Fingerprint exactly, otherwise
            // KeyNotFoundException is thrown below.
            var c = Store?.List();
            var cert = c?.Where(ci => ci.Fingerprint == fingerprint).FirstOrDefault();

            if (cert == null)
                throw new KeyNotFoundException($"No such fingerprint {fingerprint}");

            // WithChain is a request flag, not a stored format, so it is masked off: Pem |
            // WithChain expects a stored Pem certificate.
            var expected = format & ~CertificateFormat.WithChain;

            // Conversion runs when the stored format differs or when key presence differs from
            // withKey, e.g. a stored certificate with a key deployed with withKey false. It must
            // yield exactly one certificate, otherwise a DataMisalignedException names the
            // fingerprint.
            if (cert.Format != expected || withKey != cert.HasPrivateKey)
            { //      convert incompatible formats
                var converted = Converter.TryConvert(cert.Bytes, string.Empty, withKey, expected);            
                if (converted == null)
                    throw new DataMisalignedException($"Conversion failed for cert {fingerprint}");
                if (converted.Length == 0)
                    throw new DataMisalignedException($"No certificates converted for cert {fingerprint}");
                if (converted.Length > 1)
                    throw new DataMisalignedException($"Too many certificates converted for cert {fingerprint}");

                cert = converted.Single();
            }

            // subject is taken from the leaf before the chain walk reassigns cert, so the return
            // value names the deployed certificate.
            var bytes = cert.Bytes;
            var subject = cert.Subject;
            // The chain walk runs only for exactly Pem | WithChain. Each step finds the issuer in
            // the store list by Hash equal to IssuerHash and Subject equal to Issuer, then appends
            // that issuer's stored bytes unchanged. It stops at a self-issued certificate
            // (IssuerHash equal to Hash) or when no issuer is found, and SingleOrDefault throws if
            // two stored certificates match.
            while (format == (CertificateFormat.Pem | CertificateFormat.WithChain) &&
                  (cert != null && cert.IssuerHash != cert.Hash))
            {
                cert = c.SingleOrDefault(ci => ci.Hash == cert.IssuerHash && ci.Subject == cert.Issuer);
                if (cert?.IsNullOrDefault() == false)
                {
                    if (cert?.Bytes != null)
                    {
                        bytes = bytes.Concat(cert.Bytes).ToArray();
                    }
                }
            }

            _fs.WriteAllBytes(path, bytes);
            return subject;
        }

        /// <summary>
        /// Staged file path: tempDir combined with &lt;id&gt;.tmpcert.
        /// </summary>
        protected virtual string GetImportPath(string id)
        {
            return _fs.PathCombine(_tempDir, $"{id}.tmpcert");
        }
        protected virtual string GetImportId(string path)
        {
            return _fs.StripName(path);
        }

        protected virtual string GetImportId(byte[] bytes)
        {
            return bytes.HashSha1();
        }

        protected virtual bool Save(string exportPath, ICertificate certOut)
        {
            _fs.WriteAllBytes(exportPath, certOut.Bytes);
            return true;
        }
        /// <summary>
        /// Import treats a null result as no data.
        /// </summary>
        protected virtual byte[] Load(string importPath)
        {
            return _fs.ReadAllBytes(importPath);
        }

        /// <summary>
        /// Requests key material in the configured inner format, using the password supplied by the
        /// caller.
        /// </summary>
        protected virtual ICertificate[] Convert(byte[] inBytes, string inPassword)
        {
            return Converter.TryConvert(inBytes, inPassword, true, _innerFormat);
        }
    }
}
