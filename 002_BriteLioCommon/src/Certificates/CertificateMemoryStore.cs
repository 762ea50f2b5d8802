/*
 * Holds certificates in an in-memory list. List drops null entries and entries without a
 * fingerprint. Add skips a certificate the list already contains by its own equality. Remove
 * deletes every entry the injected comparer matches to any given certificate.
 */
using BriteLio.Common.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace BriteLio.Common.Certificates
{
  public class CertificateMemoryStore : ICertificateStore
  {
    private readonly List<ICertificate> _certs;
    private readonly ICertificateComparer _certComparer;

    public string Name { get; set; } = "CertificateMemoryStore";
    public CertificateMemoryStore(ICertificateComparer certComparer)
    {
      this._certs = new List<ICertificate>();
      this._certComparer = certComparer;
    }

    public ICertificate[] List() => _certs.Where(cert => cert != null && !cert.Equals(null) && !cert.Fingerprint.IsNullOrWhitespace()).ToArray();

    public void Add(params ICertificate[] certs)
    {
      var exist = _certs;
      foreach (var c in certs)
      {
        if (!exist.Contains(c))
          _certs.Add(c);
      }
    }

    public void Remove(params ICertificate[] certs) => _certs.RemoveAll(c => certs.Any(rmc => _certComparer.Equals(c, rmc)));
  }
}
