/*
 * Presents a primary store plus any additional stores as one store. Add and Remove fan out to
 * every store, primary first. The first List call merges the certificates of all stores,
 * deduplicated by the comparer, and syncs every store toward that union; each later call returns
 * only the primary store's list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DalroTo.BriteLio.Common.Logging;

namespace DalroTo.BriteLio.Common.Certificates
{
    internal class CertificateMultiStore : ICertificateStore
    {
        private int _initialized;
        private readonly ICertificateStore[] _stores;
        private readonly ICerComparer _comparer;
        private readonly ILogHandler _log = null;

        public string Name { get; set; } = "CertificateMultiStore";

        public CertificateMultiStore(ICerComparer certComparer, ICertificateStore primaryStore, ILogService logService, params ICertificateStore[] additionalStores)
        {
            if(certComparer == null)
            {
                throw new ArgumentNullException("certComparer");
            }
            if(primaryStore == null)
            {
                throw new ArgumentNullException("primaryStore");
            }
            if(logService == null)
            {
                throw new ArgumentNullException("logService");
            }
            // A null additionalStores array leaves just the primary store; _stores[0] is always
            // the primary.
            _stores = new[] { primaryStore }.Concat(additionalStores ?? new ICertificateStore[] { }).ToArray();
            _comparer = certComparer;
            _log = logService.GetHandler<CertificateMultiStore>(this);
        }

        public void Add(params ICertificate[] certs)
        {
            foreach(ICertificate c in certs)
            {
                AddCert(c);
            }
        }

        public void Remove(params ICertificate[] certs)
        {
            foreach(ICertificate c in certs)
            {
                RemoveCert(c);
            }
        }

        public ICertificate[] List()
        {
            // The counter grows on every call, so only the first call (value 1) runs the merge and
            // sync; the second call sees 2 and reads the primary store alone.
            if(Interlocked.Increment(ref _initialized) != 1)
            {
                return _stores.First()?.List();
            }
            // The merge uses the comparer for identity, so a certificate found in two stores
            // appears once.
            var allCerts = _stores.SelectMany(s => s.List()).Where(c => !string.IsNullOrWhiteSpace(c?.Fingerprint)).Distinct(_comparer).ToArray();
            Sync(allCerts);
            return allCerts;
        }

        protected virtual void Sync(ICertificate[] allCerts)
        {
            StoreAction(s => Sync(s, allCerts));
        }

        /// <summary>
        /// Compares one store with the union and logs its old, removed and added sets by subject
        /// and issuer.
        /// </summary>
        protected virtual void Sync(ICertificateStore s, ICertificate[] all)
        {
            _log.Write(CodePoint.Sync, s.Name);
            var old = s.List();
            var removed = old.Except(all, _comparer).ToArray();
            var added = all.Except(old, _comparer).ToArray();
            _log.Write(CodePoint.Sync, "old");
            foreach(ICertificate c in old)
            {
                _log.Write(CodePoint.Sync, new
                {
                    c.Subject,
                    c.Issuer
                });
            }
            _log.Write(CodePoint.Sync, "removed");
            foreach (ICertificate c in removed)
            {
                _log.Write(CodePoint.Sync, new
                {
                    c.Subject,
                    c.Issuer
                });
            }
            _log.Write(CodePoint.Sync, "added");
            foreach (ICertificate c in added)
            {
                _log.Write(CodePoint.Sync, new
                {
                    c.Subject,
                    c.Issuer
                });
            }
            // These are this multi-store's own Remove and Add, so the difference found for s is
            // applied to every store through StoreAction, not only to s.
            Remove(removed);
            Add(added);
        }

        protected virtual void AddCert(ICertificate cert)
        {
            StoreAction(s => s.Add(cert));
        }

        protected virtual void RemoveCert(ICertificate cert)
        {
            StoreAction(s => s.Remove(cert));
        }

        /// <summary>
        /// Runs the action on each store in array order; an exception from one store stops the
        /// stores after it.
        /// </summary>
        protected virtual void StoreAction(Action<ICertificateStore> action)
        {
            foreach(ICertificateStore s in _stores)
            {
                action(s);
            }
        }

        private enum CodePoint
        {
            Sync,
        }
    }

}
