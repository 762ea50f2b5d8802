/*
 * Keeps printer settings as JSON in Printer.json; all loading, caching and saving is done by
 * JsonDataBackendBase. The file name is appended to HubConfigFolderPath with no separator added.
 */
using DalroTo.BriteLio.Common.Hosting;
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Config.Data.Backend.Service;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Transport.Models.Service;

namespace DalroTo.BriteLio.Config.Data.Backend.DalroTo
{
    public class PrinterBackend : JsonDataBackendBase<PrinterConfig>, IInternPrinterBackend
    {
        public PrinterBackend(ILogService logService, IFileSystem fileSystem, ISettings settings) 
            : base(logService, fileSystem, settings.HubConfigFolderPath + "Printer.json")
        { }
    }
}
