/*
 * Persists PPRequestModel as JSON through the base class. The file name is appended directly to
 * HubConfigFolderPath, so a folder setting of "cfg/" gives "cfg/PersonalPrinting.json".
 */
using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.PersonalPrinting.RequestModel;

namespace BriteLio.Config.Data.Backend.PersonalPrinting.Service
{
	public class InternalPersonalPrintingBackend : JsonDataBackendBase<PPRequestModel>, IInternalPersonalPrintingBackend
	{
		public InternalPersonalPrintingBackend(ILogService logService, IFileSystem fileSystem, ISettings settings) 
			: base(logService, fileSystem, settings.HubConfigFolderPath + "PersonalPrinting.json")
		{

		}
	}
}
