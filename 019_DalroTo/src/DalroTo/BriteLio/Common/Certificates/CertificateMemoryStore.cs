/*
 * In-memory certificate list. Add skips entries already present according to List.Contains, which
 * uses the certificate's own Equals. Remove drops every entry that the injected comparer calls
 * equal, so the two can disagree on identity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalroTo.BriteLio.Common.Extensions;

namespace DalroTo.BriteLio.Common.Certificates
{
    internal class CertificateMemoryStore : ICertificateStore
    {
        private readonly List<ICertificate> _certs;
        private readonly ICerComparer _certComparer;

        public string Name { get; set; } = "CertificateMemoryStore";

        public CertificateMemoryStore(ICerComparer certComparer)
        {
            _certs = new List<ICertificate>();
            _certComparer = certComparer;
        }

        public ICertificate[] List()
        {
            // Add can store null entries and blank fingerprints, but they are hidden here.
            return _certs.Where(cert => cert != null && !cert.Equals(null) && !cert.Fingerprint.IsNullOrWhitespace()).ToArray();
        }

        public void Add(params ICertificate[] certs)
        {
            foreach(ICertificate c in certs)
            {
                if(!_certs.Contains(c))
                {
                    _certs.Add(c);
                }
            }
        }

        public void Remove(params ICertificate[] certs)
        {
            _certs.RemoveAll(c => certs.Any(rmc => _certComparer.Equals(c, rmc)));
        }
    }

}
