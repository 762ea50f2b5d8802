/*
 * Reports personal printing activity only from external sources. The activity backend supplies the
 * data, and the service backend's IsActive is copied onto it. There is no internal copy, the merge
 * returns the external object unchanged, and both setters are empty, so writes through this
 * manager change nothing here.
 */
using DalroTo.BriteLio.Transport.Models.PersonalPrinting;
using DalroTo.BriteLio.Config.Data.Backend.PersonalPrinting.Activity;
using DalroTo.BriteLio.Config.Data.Backend.PersonalPrinting.Service;

namespace DalroTo.BriteLio.Config.Data.Manager
{
    public class PersonalPrintingActivityManager : DataManagerBase<PPActivity>, IPPActivityManager
    {
        private readonly IExternPpActivityBackend externDataBackend;
        private readonly IExternPPServiceBackend externServiceBackend;

        public PersonalPrintingActivityManager(IExternPpActivityBackend externDataBackend,
            IExternPPServiceBackend externServiceBackend)
        {
            this.externDataBackend = externDataBackend;
            this.externServiceBackend = externServiceBackend;
        }

        protected override PPActivity GetExternData()
        {
            // Both loads must return objects; a null from either one throws when IsActive is read
            // or set.
            var data = externDataBackend.LoadData();
            var service = externServiceBackend.LoadData();
            data.IsActive = service.IsActive;
            return data;
        }
        protected override PPActivity GetInternData()
        {
            // There is no internal store. The null returned here is ignored by GetMergedData
            // below.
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
