/*
 * Provides a read-only view of the personal printing activity through DataManagerBase. The data is
 * read from the external activity backend, and its IsActive flag is taken from the service
 * backend. There is no internal data, the merge returns the external object, and both save hooks
 * do nothing.
 */
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Config.Data.Backend.PersonalPrinting;
using BriteLio.Transport.Models.PersonalPrinting;

namespace BriteLio.Config.Data.Manager
{
    public class PersonalPrintingActivityManager : DataManagerBase<PPActivity>, IPPActivityManager
    {
        private readonly IExternPpActivityBackend ExternalDataBackend;
        private readonly IExternPPServiceBackend externServiceBackend;

        public PersonalPrintingActivityManager(IExternPpActivityBackend ExternalDataBackend, IExternPPServiceBackend externServiceBackend)
        {
            this.ExternalDataBackend = ExternalDataBackend;
            this.externServiceBackend = externServiceBackend;
        }

        protected override PPActivity GetExternalData()
        {
            var pPActivity = ExternalDataBackend.LoadData();
            // IsActive from the service backend overrides whatever the activity backend loaded.
            pPActivity.IsActive = this.externServiceBackend.LoadData().IsActive;
            return pPActivity;
        }

        protected override PPActivity GetInternalData()
        {
            return null;
        }

        protected override PPActivity GetMergedData(PPActivity dataIntern, PPActivity dataExtern)
        {
            return dataExtern;
        }

        protected override void SetExternalData(PPActivity newData, PPActivity oldData)
        {
            // Saving is ignored, so changes made through this manager are never written.
            return;
        }

        protected override void SetInternalData(PPActivity newData, PPActivity oldData)
        {
            return;
        }
    }
}
