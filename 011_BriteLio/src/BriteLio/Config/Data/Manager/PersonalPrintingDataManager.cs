/*
 * Manages the personal printing configuration, which exists only externally. It is loaded from the
 * config backend and IsActive is overlaid from the service backend. The merge returns the external
 * data, and the internal save is empty. On an external save, any server certificate thumbprint
 * that does not name a public certificate in the store is cleared. The same object is then written
 * to the config, service and restart backends in that order.
 */
using System;
using System.Linq;
using BriteLio.Common.Certificates;
using BriteLio.Config.Data.Backend.PersonalPrinting;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models.PersonalPrinting;

namespace BriteLio.Config.Data.Manager
{
    public class PersonalPrintingDataManager : DataManagerBase<FollowMeConfig>, IPersonalPrintingManager
    {
        private readonly IExternPPConfigBackend xmlBackend;
        private readonly IExternPPServiceBackend defaultsBackend;
        private readonly IExternPPRestartBackend tphubppBackend;
        private readonly ICertificateStore _certificateStore;

        public PersonalPrintingDataManager(IExternPPConfigBackend ExternalDataBackend, IExternPPServiceBackend externServiceBackend, IExternPPRestartBackend externRestartBackend, ICertificateStore certificateStore)
        {
            xmlBackend = ExternalDataBackend;
            defaultsBackend = externServiceBackend;
            tphubppBackend = externRestartBackend;
            _certificateStore = certificateStore;
        }

        protected override FollowMeConfig GetExternalData()
        {
            var config = xmlBackend.LoadData();
            // The service backend's IsActive replaces the value read from the config backend.
            config.IsActive = defaultsBackend.LoadData().IsActive;
            return config;
        }

        protected override FollowMeConfig GetInternalData()
        {
            return null;
        }

        protected override FollowMeConfig GetMergedData(FollowMeConfig dataIntern, FollowMeConfig dataExtern)
        {
            return dataExtern;
        }

        protected override void SetExternalData(FollowMeConfig newData, FollowMeConfig oldData)
        {
            // Public here means no private key. The query is deferred, so the filter runs again
            // for each Contains call below.
            var publicCerts = _certificateStore.List()
                .Where(c => !c.HasPrivateKey)
                .Select(c => c.Fingerprint);

            foreach (var service in newData.ServiceConfigs)
            {
                // An empty thumbprint is normalised to null, and so is one matching only a
                // certificate with a private key or no certificate at all.
                if (String.IsNullOrEmpty(service.ServerCertificateThumbprint) ||
                    !publicCerts.Contains(service.ServerCertificateThumbprint))
                {
                    service.ServerCertificateThumbprint = null;
                }
            }

            // All three backends receive the same object, already carrying the cleared
            // thumbprints.
            xmlBackend.SaveData(newData);
            defaultsBackend.SaveData(newData);
            tphubppBackend.SaveData(newData);
        }

        protected override void SetInternalData(FollowMeConfig newData, FollowMeConfig oldData)
        {
        }
    }
}
