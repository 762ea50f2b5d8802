/*
 * Fans certificate store operations out to a primary store and any additional stores under one
 * lock. The first List call merges all stores, removes duplicates by the comparer and syncs each
 * store toward that merged set. Later List calls read the primary store alone, which depends on
 * Add and Remove having written to every store.
 */
using BriteLio.Common.Logging;
using System;
using System.Linq;
using System.Threading;

namespace BriteLio.Common.Certificates
{
  public class CertificateMultiStore : ICertificateStore
  {
    public string Name { get; set; } = "CertificateMultiStore";
    /// <summary>
    /// Static, so every instance of this class serializes against the others.
    /// </summary>
    private static readonly object _lock = new object();
    /// <summary>
    /// Counts List calls; only the call that raises the count to 1 merges and syncs.
    /// </summary>
    private int _initialized = 0;

    private readonly ICertificateStore[] _stores;
    private readonly ICertificateComparer _comparer;
    private readonly ILogHandler _log;

    public CertificateMultiStore(ICertificateComparer certComparer, ICertificateStore primaryStore, ILogService logService, params ICertificateStore[] additionalStores)
    {
      if (certComparer == null) throw new ArgumentNullException(nameof(certComparer));
      if (primaryStore == null) throw new ArgumentNullException(nameof(primaryStore));
      if (logService == null) throw new ArgumentNullException(nameof(logService));
      
      // The primary store is placed first, which List relies on after the first call; a null
      // additionalStores is treated as empty.
      _stores = new ICertificateStore[] { primaryStore }.Concat(additionalStores ?? new ICertificateStore[] { }).ToArray();
      _comparer = certComparer;
      _log = logService.GetHandler(this);
    }

    public void Add(params ICertificate[] certs)
    {
      lock (_lock)
        foreach (var c in certs)
          AddCert(c);
    }

    public void Remove(params ICertificate[] certs)
    {
      lock (_lock)
        foreach (var c in certs)
          RemoveCert(c);
    }

    public ICertificate[] List()
    {
      lock (_lock)
      {
        if (1 == Interlocked.Increment(ref _initialized))
        {
          var all = _stores.SelectMany(s => s.List()).Distinct(_comparer).ToArray();
          Sync(all);
          return all;
        }
        else //after first run
        {
          return _stores.First()?.List();
        }
      }
    }
    
    protected virtual void Sync(ICertificate[] allCerts) => StoreAction(s => Sync(s, allCerts));

    /// <summary>
    /// Finds what the store lacks and what it holds beyond the merged set, logs both, and changes
    /// anything only when something is missing. Remove and Add reach every store and re-take the
    /// lock on the same thread, which Monitor allows. Example: the primary holds A and the
    /// secondary holds B; the merge gives {A,B}, and syncing the primary adds B to both stores.
    /// </summary>
    protected virtual void Sync(ICertificateStore s, ICertificate[] all)
    {
      _log.Debug(new { s.Name });
      var stored = s.List();
      ICertificate[] removed = stored.Except(all, _comparer).ToArray();
      ICertificate[] added = all.Except(stored, _comparer).ToArray();

      _log.Debug(new { Certificates = "old" });
      foreach (var cert in stored)
        _log.Debug(new { Certificate = new { cert.Subject, cert.Issuer } });
      _log.Debug(new { Certificates = "removed" });
      foreach (var cert in removed)
        _log.Debug(new { Certificate = new { cert.Subject, cert.Issuer } });
      _log.Debug(new { Certificates = "new" });
      foreach (var cert in added)
      {
        _log.Debug(new { Certificate = new { cert.Subject, cert.Issuer } });
      }
      if (added.Any())
      {
        Remove(removed);
        Add(added);
      }
    }

    protected virtual void AddCert(ICertificate cert) => StoreAction(s=>s.Add(cert));

    protected virtual void RemoveCert(ICertificate cert) => StoreAction(s => s.Remove(cert));

    /// <summary>
    /// Stores are visited in order with the primary first; an exception from one store skips the
    /// stores after it.
    /// </summary>
    protected virtual void StoreAction(Action<ICertificateStore> action)
    {
      foreach (var s in _stores)
        action(s);
    }
  }
}
