using BriteLio.Common.Hosting;
using BriteLio.Transport.Models.Printing;
using System.Collections.Generic;

namespace BriteLio.Config.Hosting
{
	/// <summary>
	/// Encapsulates CUPS shell interaction
	/// </summary>
	public interface IFennovioShellInteractor
	{
		/// <summary>
		/// Executes the "lpinfo --make-and-model "model manufacturer"" command to get list of available manufacturers and models delimetered by any symbol from the model and manufacturer params
		/// </summary>
		List<string> GetCupsModels(string model, string manufacturer);

		/// <summary>
		/// Executes the "lpstat -a" command to get list of cups queues
		/// </summary>
		List<string> GetCupsPrinterQueues();

		/// <summary>
		/// Executes the "lpstat -W" command to get list unfinished cups jobs
		/// </summary>
		List<string> GetCupsJobs(int? state);

		/// <summary>
		/// Registers the printer in cups
		/// </summary>
		ShellResult RegisterCupsPrinter(Printer printer, bool refresh);

		/// <summary>
		/// Unregisters the printer in cups
		/// </summary>
		ShellResult UnregisterCupsPrinter(Printer printer);

		/// <summary>
		/// Starts ipp proxy service 
		/// </summary>
		ShellResult StartIppProxy(Printer printer);
		/// <summary>
		/// Checks status of the the ipp proxy service 
		/// </summary>
		ShellResult StatusIppProxy(Printer printer);
		/// <summary>
		/// Gets the ipp proxy service files
		/// </summary>
		IEnumerable<string> GetIppProxyServiceFiles();

		/// <summary>
		/// Gets the ipp proxy processes
		/// </summary>
		IEnumerable<string> GetIppProxyProcesses();

		/// <summary>
		/// Stops the ipp proxy service 
		/// </summary>
		ShellResult StopIppProxy(Printer printer);

		/// <summary>
		/// Populates the lpinfo device cache with printers discovered by avahi. 
		/// Do not call this repeatedly, cache is not valid for a long time. Call it once after avahi service restart.
		/// Then any number of lpinfo -v calls will not generate extra heavy traffic in network, as printers will not have to respond to multicast query for each lpinfo invocation.
		/// </summary>
		void GenerateLpInfoCache();

		/// <summary>
		/// Fills in mfg mdl params from normalized printer name.
		/// </summary>
		/// <param name="printer">printer with name possibly in normalized form</param>
		/// <param name="mfg">manufacturer</param>
		/// <param name="mdl">model</param>
		/// <returns>normalized printer name</returns>
		string NormalizeIeeePrintername(Printer printer, ref string mfg, ref string mdl);
	}
}
