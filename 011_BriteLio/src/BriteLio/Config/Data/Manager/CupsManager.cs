/*
 * Answers printing-system queries for supported models, printers and jobs. Each call goes straight
 * to the injected backend, so its results and any exceptions pass through unchanged.
 */
using BriteLio.Config.Data.Backend.Fennovio;

namespace BriteLio.Config.Data.Manager
{
    public class CupsManager : ICupsManager
    {
        private readonly ICupsBackend _cupsBackend;

        public CupsManager(ICupsBackend cupsBackend) => _cupsBackend = cupsBackend;
        
        public List<string> GetSupportedModels(string model, string manufacturer)
        {
            return _cupsBackend.GetSupportedModels(model,manufacturer);
        }

        public List<string> GetPrinters()
        {
            return _cupsBackend.GetPrinters();
        }
        
        public List<string> GetJobs(int? state)
        {
            return _cupsBackend.GetJobs(state);
        }
    }
}
