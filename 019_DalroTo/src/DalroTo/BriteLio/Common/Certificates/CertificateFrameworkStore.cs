/*
 * Adapts a set of Mono certificate stores to ICertificateStore, passing certificates in and out as
 * ICertificate values. Add picks one of four stores for each certificate from its private key,
 * key-usage extension and self-signed flag, imports it there and clears that store. List reads all
 * four stores and converts every entry through the injected converter, dropping those that fail.
 * Remove matches by SHA-1 thumbprint across all four stores. Add and load failures are written to
 * the log rather than thrown. The two subclasses differ only in which Mono store set they open and
 * in the Name shown in log entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalroTo.BriteLio.Common.Extensions;
using DalroTo.BriteLio.Common.Logging;
using System.Security.Cryptography.X509Certificates;

namespace DalroTo.BriteLio.Common.Certificates
{
    internal class CertificateFrameworkStore : ICertificateStore
    {
        private enum L
        {
            ImportFailed,
            LoadFailed,
            Warning
        }
        private readonly ILogHandler _log;
        private readonly ICertificateConverter _conv;
        private readonly Mono.Security.X509.X509Stores _stores;

        public string Name { get; set; }

        /// <summary>
        /// conv and logService must be non-null. The log handler is obtained once here and tied to
        /// this instance.
        /// </summary>
        public CertificateFrameworkStore(ICertificateConverter conv,
                                 ILogService logService,
                                 Mono.Security.X509.X509Stores stores,
                                 string name)
        {
            if (conv == null) throw new ArgumentNullException(nameof(conv));
            _conv = conv;
            if (logService == null) throw new ArgumentNullException(nameof(logService));
            _log = logService.GetHandler<CertificateFrameworkStore>(this);
            _stores = stores;
            Name = name;
        }

        /// <summary>
        /// Each certificate is added on its own, so a failure that AddCert logs does not stop the
        /// rest.
        /// </summary>
        public void Add(params ICertificate[] certs)
        {
            foreach (var item in certs)
            {
                AddCert(item);
            }
        }

        public void Remove(params ICertificate[] certs)
        {
            foreach (var cert in certs)
            {
                RemoveCert(cert);
            }
        }

        /// <summary>
        /// Certificates from all four stores are flattened and converted through LoadCertInfo. Only
        /// results with a non-blank fingerprint are kept, so a certificate that fails conversion is
        /// left out rather than reported.
        /// </summary>
        public ICertificate[] List()
        {
            return EnumerateStores()
                .SelectMany(g => g)
                .Select(LoadCertInfo)
                .Where(cert => cert != null && !cert.Equals(null) && !cert.Fingerprint.IsNullOrWhitespace())
                .ToArray();
        }

        protected void RemoveCert(ICertificate cert)
        {
            // The lookup is fully built before this loop runs, so removing from a store while
            // iterating its group does not change what is iterated. A store with no certificates
            // has no group and is skipped.
            foreach(var storageGroup in EnumerateStores())
            {
                // get the store
                var store = storageGroup.Key;
                var modified = false;
                // Matching compares the given Fingerprint with the .NET thumbprint (upper-case hex
                // SHA-1) using ordinal string equality, so a fingerprint in another case or form
                // removes nothing. Every match is removed, not just the first.
                foreach (var c in storageGroup)
                {
                    // get the certificate
                    // we need to use the Mono library itself because we are removing a cert
                    // so it has to be a Mono certificate
                    if (cert.Fingerprint == GetFingerPrint(c))
                    {
                        store.Remove(c);
                        modified = true;
                    }
                }
                if (modified)
                {
                    // Clear runs once for each store that changed, after all of that store's
                    // removals.
                    store.Clear();
                }
            }
        }

        protected void AddCert(ICertificate cert)
        {
            try
            {
                // A parse failure of the raw bytes falls through to the outer catch and is logged.
                var monocert = new Mono.Security.X509.X509Certificate(cert.Bytes);
                var store = GetStore(cert, monocert);
                // With a private key, any Import error reaches the outer catch and is logged.
                // Without one, an IndexOutOfRangeException from Import is dropped silently and the
                // store is still cleared.
                if (cert.HasPrivateKey)
                    store.Import(monocert);
                else
                {
                    try
                    {
                        store.Import(monocert);
                    }
                    catch (IndexOutOfRangeException)
                    {
                    }
                }
                store.Clear();
            }
            catch(Exception ex)
            {
                // Errors are logged with the store name, subject, issuer and exception type, and
                // are not rethrown, so callers such as CertificateLoader.Import cannot tell which
                // certificates failed.
                _log.Write(L.ImportFailed, new { Name, cert.Subject, cert.Issuer, ex.Message, Type = ex.GetType() });
            }
        }

        protected ICertificate LoadCertInfo(Mono.Security.X509.X509Certificate cert)
        {
            // Conversion uses an empty password, allows key material and accepts any format.
            // SingleOrDefault yields null when there is no result but throws if several
            // certificates come back for one entry.
            var converted = _conv
                .TryConvert(cert.RawData, string.Empty, true, CertificateFormat.Any)
                .SingleOrDefault();
            // A result without a fingerprint is still returned after logging; List filters it out.
            if (converted?.Fingerprint == null)
            { // catches issues with linux or s.th., where a cert gets mis-aligned
                _log.Write(L.LoadFailed, new { Name, Message = "Cert has no fingerprint. " });
            }
            return converted;
        }

        protected ILookup<Mono.Security.X509.X509Store, Mono.Security.X509.X509Certificate> EnumerateStores()
        {
            // The order Personal, TrustedRoot, IntermediateCA, OtherPeople fixes the order in
            // which List returns certificates, and each store becomes one lookup key.
            return new[]
                {
                    _stores.Personal,
                    _stores.TrustedRoot,
                    _stores.IntermediateCA,
                    _stores.OtherPeople
                }
                .SelectMany(
                    s => s.Certificates.Cast<Mono.Security.X509.X509Certificate>(),
                    (s, c) => new { s, c }
                )
                .ToLookup(a => a.s, a => a.c);
        }

        protected Mono.Security.X509.X509Store GetStore(
            ICertificate cert, 
            Mono.Security.X509.X509Certificate x509Cert)
        {
            // Example: no private key, keyCertSign set and self-signed goes to TrustedRoot. The
            // same but not self-signed goes to IntermediateCA. No key-usage extension, or no
            // keyCertSign, goes to OtherPeople. Any certificate with a private key goes to
            // Personal whatever its usage.
            if (!cert.HasPrivateKey)
            {
                if (IsCertSigning(x509Cert))
                {
                    return cert.IsSelfSigned
                        ? _stores.TrustedRoot
                        : _stores.IntermediateCA;
                }
                return _stores.OtherPeople;
            }
            return _stores.Personal;
        }

        protected bool IsCertSigning(Mono.Security.X509.X509Certificate cert)
        {
            var extension = cert
                .Extensions["2.5.29.15"];
            if (extension == null) return false;

            var keyUsage = new Mono.Security.X509.Extensions.KeyUsageExtension(extension);
            return keyUsage.KeyUsage.HasFlag(Mono.Security.X509.Extensions.KeyUsages.keyCertSign);
        }
        private string GetFingerPrint(Mono.Security.X509.X509Certificate certificate)
        {
            // The thumbprint comes from a .NET X509Certificate2 built from the same raw bytes, so
            // it is the SHA-1 hash as upper-case hex.
            var cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(certificate.RawData);
            return cert.Thumbprint;
        }
    }

    internal class CertificateMonoBtlsStore : CertificateFrameworkStore
    {
        /// <summary>
        /// Opens Mono's NewCurrentUser store set and logs under this class name.
        /// </summary>
        public CertificateMonoBtlsStore(ICertificateConverter conv,
                                ILogService logService) :
            base(conv,
                 logService,
                 Mono.Security.X509.X509StoreManager.NewCurrentUser,
                 nameof(CertificateMonoBtlsStore))
        { }
    }

    /// <summary>
    /// Uses mono native way to access the certificate storage.
    /// </summary>
    internal class CertificateMonoStore : CertificateFrameworkStore
    {
        /// <summary>
        /// Same as CertificateMonoBtlsStore but on Mono's CurrentUser store set.
        /// </summary>
        public CertificateMonoStore(ICertificateConverter conv,
                                ILogService logService) :
            base(conv,
                 logService,
                 Mono.Security.X509.X509StoreManager.CurrentUser,
                 nameof(CertificateMonoStore))
        { }
    }
}
