/*
 * Demo manager for personal printing activity that reads only external data and never writes. The
 * activity entry comes from the activity backend, and its IsActive flag is filled in from the
 * service backend's config. There is no internal data, the merge step returns the external result
 * unchanged, and both setters do nothing.
 */
using DalroTo.BriteLio.Config.Data.Backend.PersonalPrinting;
using DalroTo.BriteLio.Transport.Models.PersonalPrinting;

namespace DalroTo.BriteLio.Config.Data.Manager.DemoManager
{
    public class PersonalPrintingActivityManagerDemoMock : DataManagerBase<PPActivity>
    {
        readonly IExternPPActivityBackend _externDataBackend;
        readonly IExternPPServiceBackend _externServiceBackend;

        public PersonalPrintingActivityManagerDemoMock(IExternPPActivityBackend externDataBackend, IExternPPServiceBackend externServiceBackend)
        {
            _externDataBackend = externDataBackend;
            _externServiceBackend = externServiceBackend;
        }

        protected override PPActivity GetExternData()
        {
            var ppActivity = _externDataBackend?.LoadData();
            // Without activity data the result is null and the service backend is not queried.
            if (ppActivity == null)
                return null;

            // IsActive falls back to false when the service backend is null or returns no config.
            ppActivity.IsActive = _externServiceBackend?.LoadData()?.IsActive ?? false;
            return ppActivity;
        }

        protected override PPActivity GetInternData()
        {
            return null;
        }

        protected override PPActivity GetMergedData(PPActivity dataIntern, PPActivity dataExtern)
        {
            return dataExtern;
        }

        protected override void SetExternData(PPActivity newdata, PPActivity olddata)
        {
        }

        protected override void SetInternData(PPActivity newdata, PPActivity olddata)
        {
        }
    }
}
