/*
 * Manages personal-printing FollowMeConfig settings that exist only on the external side. Reading
 * combines the config backend data with the IsActive flag from the service backend. The internal
 * view is null and merging returns the external data. Saving first clears server certificate
 * thumbprints that match no stored certificate without a private key. It then writes to the
 * config, service and restart backends in that order.
 */
using System;
using System.Security.Cryptography;
using DalroTo.BriteLio.Common.Certificates;
using DalroTo.BriteLio.Config.Data.Backend.PersonalPrinting.Service;
using DalroTo.BriteLio.Transport.Models.PersonalPrinting;
using DalroTo.BriteLio.Transport.Models.Service;
using System.Linq;

namespace DalroTo.BriteLio.Config.Data.Manager
{
    public class PersonalPrintingDataManager : DataManagerBase<FollowMeConfig>, IPersonalPrintingManager
	{
		#region private Fields
		private readonly IExternPPConfigBackend xmlBackend;
		private readonly IExternPPServiceBackend defaultsBackend;
		private readonly IExternPPRestartBackend tphubppBackend;
		private readonly ICertificateStore _certificateStore;
		#endregion

		#region ctor
		public PersonalPrintingDataManager(IExternPPConfigBackend externDataBackend, IExternPPServiceBackend externServiceBackend, IExternPPRestartBackend externRestartBackend, ICertificateStore certificateStore)
		{
			xmlBackend = externDataBackend;
			defaultsBackend = externServiceBackend;
			tphubppBackend = externRestartBackend;
			_certificateStore = certificateStore;
		}
		#endregion

		#region DataManagerBase<FollowMeConfig> abstract methods and overrides
		protected override FollowMeConfig GetExternData()
		{
			var extdata = this.xmlBackend.LoadData();
			// Only IsActive is taken from the service backend; everything else comes from the
			// config backend.
			extdata.IsActive = this.defaultsBackend.LoadData().IsActive;
			return extdata;
		}

		protected override FollowMeConfig GetInternData()
		{
			return null;
		}

		protected override FollowMeConfig GetMergedData(FollowMeConfig dataIntern, FollowMeConfig dataExtern)
		{
			return dataExtern;
		}

		protected override void SetExternData(FollowMeConfig newdata, FollowMeConfig olddata)
        {
            // Only certificates without a private key count. A thumbprint that matches a
            // certificate holding a private key is still cleared, and empty strings become null.
            var certThumbprints = _certificateStore.List().Where(c => !c.HasPrivateKey).Select(c => c.Fingerprint);
            foreach (var serviceConfig in newdata.ServiceConfigs)
            {
                if (String.IsNullOrEmpty(serviceConfig.ServerCertificateThumbprint) 
                    || !certThumbprints.Contains(serviceConfig.ServerCertificateThumbprint))
                {
                    serviceConfig.ServerCertificateThumbprint = null;
                }
            }

            this.xmlBackend.SaveData(newdata);
			this.defaultsBackend.SaveData(newdata);
			this.tphubppBackend.SaveData(newdata);
		}

        protected override void SetInternData(FollowMeConfig newdata, FollowMeConfig olddata)
        {
            // Personal Printing has no internal data to manage
        }

		#endregion
	}
}
