/*
 * Persists the printer config as Printer.json in the hub config folder, with all load and save
 * behaviour inherited from the JSON backend base.
 */
#region Using Directives

using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Config.Data.Backend.Service;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.Printing;

#endregion

namespace BriteLio.Config.Data.Backend.DalroTo
{
    public class PrinterBackend : JsonDataBackendBase<PrinterConfig>, IInternalPrinterBackend
    {
        /// <summary>
        /// Static, so a single lock object is shared by every instance and by any caller that locks
        /// on it.
        /// </summary>
        public static readonly object PrinterLock = new object();

        #region Constructors

        public PrinterBackend(ILogService logService, IFileSystem fileSystem, ISettings settings)
            : base(logService, fileSystem, settings.HubConfigFolderPath + "Printer.json")
        {
        }

        #endregion
    }
}
