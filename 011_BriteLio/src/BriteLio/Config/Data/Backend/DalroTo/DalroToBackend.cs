#region Using Directives

using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Config.Data.Backend.Service;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.Service;

#endregion

namespace BriteLio.Config.Data.Backend.DalroTo
{
    /// <summary>
    /// Stores DalroTo.json in the hub config folder. The folder path must end with a separator.
    /// </summary>
    public class DalroToBackend : JsonDataBackendBase<DalroToConfig>, IInternDalroToBackend
    {
        #region Constructors

        public DalroToBackend(ILogService logService, IFileSystem fileSystem, ISettings settings)
            : base(logService, fileSystem, settings.HubConfigFolderPath + "DalroTo.json")
        {
        }

        #endregion
    }
}
