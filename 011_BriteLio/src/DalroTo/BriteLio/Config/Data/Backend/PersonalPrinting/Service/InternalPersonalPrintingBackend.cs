/*
 * Stores the personal printing request model as JSON in PersonalPrinting.json under the hub config
 * folder; all reading and writing comes from JsonDataBackendBase.
 */
namespace DalroTo.BriteLio.Config.Data.Backend.PersonalPrinting.Service
{
    using DalroTo.BriteLio.Common.Hosting;
    using DalroTo.BriteLio.Common.Logging;
    using DalroTo.BriteLio.Config.Hosting;
    using DalroTo.BriteLio.Transport.Models.PersonalPrinting.RequestModel;

    /// <summary>
    /// the internal config for personal printing
    /// </summary>
    public class InternalPersonalPrintingBackend : JsonDataBackendBase<PPRequestModel>, IInternalPersonalPrintingBackend
    {
        public InternalPersonalPrintingBackend(ILogService logService, IFileSystem fileSystem, ISettings settings)
            : base(logService, fileSystem, settings.HubConfigFolderPath + "PersonalPrinting.json")
        {
        }
    }
}
