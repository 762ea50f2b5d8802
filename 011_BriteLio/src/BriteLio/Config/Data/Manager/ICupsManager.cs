/*
 * Manager-level CUPS queries for supported models of a model and manufacturer, for printer names,
 * and for jobs filtered by an optional state.
 */
using BriteLio.Transport.Models.Printing;
using System.Collections.Generic;

namespace BriteLio.Config.Data.Manager
{
    public interface ICupsManager
    {
        List<string> GetSupportedModels(string model, string manufacturer);
        List<string> GetPrinters();
        List<string> GetJobs(int? state);
    }

}
