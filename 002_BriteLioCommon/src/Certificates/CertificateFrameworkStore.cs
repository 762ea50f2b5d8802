/*
 * Works on the platform certificate stores instead of files. List opens every store at every store
 * location, converts each certificate's raw data and drops any without a fingerprint. Remove
 * searches all those stores by thumbprint, while Add picks a single store from the certificate's
 * private key, key usage and self-signing. Failures while importing or opening are logged and not
 * thrown, so one bad certificate or inaccessible store does not stop the rest.
 */
using System;
using System.Collections.Generic;
using BriteLio.Common;
using BriteLio.Common.Logging;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using BriteLio.Common.Extensions;

namespace BriteLio.Common.Certificates
{
    public class CertificateFrameworkStore : ICertificateStore
    {
        /// <summary>
        /// Event kinds written into the Event field of log entries.
        /// </summary>
        private enum L
        {
            ImportFailed,
            LoadFailed,
            Warning
        }

        private readonly ILogHandler _log;
        private readonly ICertificateConverter _conv;

        public string Name { get; set; } = nameof(CertificateFrameworkStore);


        public CertificateFrameworkStore(ICertificateConverter conv, ILogService logService)
        {
            if (conv == null)
                throw new ArgumentNullException(nameof(conv));
            if (logService == null)
                throw new ArgumentNullException(nameof(logService));
            
            // The log handler is bound to this instance for the object's whole life.
            _log = logService.GetHandler<CertificateFrameworkStore>(this);
            _conv = conv;
        }

        /// <summary>
        /// Unlike the flat directory store, there is no fingerprint check here; each certificate
        /// goes straight to AddCert.
        /// </summary>
        public void Add(params ICertificate[] certs)
        {
            foreach (var cert in certs)
                AddCert(cert);
        }

        public void Remove(params ICertificate[] certs)
        {
            // Each certificate triggers a fresh enumeration of all stores inside RemoveCert.
            foreach (var cert in certs)
                RemoveCert(cert);
        }

        /// <summary>
        /// Certificates found in several stores appear once per store, since the lookup groups are
        /// simply flattened.
        /// </summary>
        public ICertificate[] List()
            => EnumerateStores()
                .SelectMany(g => g)
                .Select(LoadCertInfo)
                .Where(cert => cert != null && !cert.Fingerprint.IsNullOrWhitespace())
                .ToArray();

        protected virtual void RemoveCert(ICertificate cert)
        {
            foreach (var lcert in EnumerateStores())
            {
                var store = lcert.Key;
                var removed = false;
                // Every copy in this store with a matching thumbprint is removed, not just the
                // first.
                foreach (var item in lcert)
                {
                    // The comparison is an ordinal string ==, so Fingerprint must use the same
                    // text form as X509Certificate2.Thumbprint (upper-case hex) to match.
                    if (cert.Fingerprint == GetFingerPrint(item))
                    {
                        store.Remove(item);
                        removed = true;
                    }
                }
                // Only stores that had something removed are closed here.
                if (removed)
                    store.Close();
            }
        }

        protected virtual void AddCert(ICertificate cert)
        {
            try {
                // Unparsable bytes throw here and land in the catch, so Add logs ImportFailed
                // instead of throwing.
                var x509 = new X509Certificate2(cert.Bytes);
                var store = GetStore(cert, x509);
                store.Open(OpenFlags.ReadWrite);
                // For a certificate with a private key, an add failure reaches the outer catch.
                // Without a key, an IndexOutOfRangeException from Add is swallowed so the store is
                // still closed.
                if (cert.HasPrivateKey) store.Add(x509);
                else {
                    try {
                        store.Add(x509);
                    } catch (IndexOutOfRangeException) { }
                }
                
                store.Close();
            }
            catch (Exception x)
            { 
                _log.Error(new { Event = L.ImportFailed, Exception = x });
            }
        }

        protected virtual ICertificate LoadCertInfo(X509Certificate2 cert)
        {
            // SingleOrDefault expects the raw data to convert to at most one certificate; none
            // yields null.
            var c = _conv.TryConvert(cert.RawData).SingleOrDefault();
            // A certificate without a fingerprint is logged here and still returned; List then
            // drops it.
            if (c?.Fingerprint == null)
                _log.Error(new { Event = L.LoadFailed, Message = "Cert has no fingeprint. " });
            return c;
        }

        /// <summary>
        /// The X509Store(StoreName) constructor defaults to the CurrentUser location, while this
        /// enumeration covers every location.
        /// </summary>
        protected virtual ILookup<X509Store, X509Certificate2> EnumerateStores()
        {
            // Every StoreLocation is paired with every StoreName, and each pair becomes a store
            // object.
            var sloc = (StoreLocation[])Enum.GetValues(typeof(StoreLocation));
            var names = (StoreName[]) Enum.GetValues(typeof(StoreName));

            // Each store is opened once by TryOpen and left open for the caller. A store with no
            // certificates yields no pairs, so it has no group in the lookup.
            return sloc
                .SelectMany(l => names.Select(n => new X509Store(n, l)))
                .Where(TryOpen)
                .SelectMany(s => s.Certificates.Cast<X509Certificate2>(), (s, c) => new { s, c })
                .ToLookup(a => a.s, a => a.c);
        }

        /// <summary>
        /// A store that cannot be opened here (on Unix only LocalMachine's Root and
        /// CertificateAuthority can) is skipped.
        /// </summary>
        private bool TryOpen(X509Store store)
        {
            try
            {
                // MaxAllowed opens with the widest access the caller is granted, so read-only
                // stores can still be listed.
                store.Open(OpenFlags.MaxAllowed);
                return true;
            }
            catch (Exception x)
            {
                _log.Error(new { Event = L.Warning, store.Name, store.Location, x.Message });
                return false;
            }
        }

        /// <summary>
        /// Store choice: a private key goes to My. KeyCertSign usage goes to TrustedPublisher
        /// when self-signed, otherwise to CertificateAuthority. Everything else, an end-entity
        /// certificate, goes to AddressBook, which trusts it as no authority.
        /// </summary>
        protected virtual X509Store GetStore(ICertificate cert, X509Certificate2 x509Cert)
                => new X509Store(cert.HasPrivateKey ? StoreName.My : 
                     IsCertSigning(x509Cert) 
                        ? cert.IsSelfSigned ? StoreName.TrustedPublisher : StoreName.CertificateAuthority 
                        : StoreName.AddressBook);

        /// <summary>
        /// True when any key usage extension includes KeyCertSign.
        /// </summary>
        protected bool IsCertSigning(X509Certificate2 cert) 
        {
			// Checking every key-usage extension means one with KeyCertSign is enough for true.
			foreach (var ext in cert.Extensions.OfType<X509KeyUsageExtension>())
				if ((ext.KeyUsages & X509KeyUsageFlags.KeyCertSign) == X509KeyUsageFlags.KeyCertSign) 
					return true;
            return false;
        }

		private string GetFingerPrint(System.Security.Cryptography.X509Certificates.X509Certificate certificate)
		{
			// Builds a new X509Certificate2 from the raw bytes so the Thumbprint property is
			// available for any X509Certificate passed in.
			var importedByMe = new X509Certificate2(certificate.GetRawCertData());
			return importedByMe.Thumbprint;
		}
    }
}
