/*
 * Takes printers off the hidden list by sending them with Hide set to false to the same
 * "FindPrinter"/"Update" pair that the hiding cmdlet uses. CreateModelFromParams builds the list
 * from piped DiscoveredPrinter objects or from IP strings, and Execute posts it as JSON.
 */
using Flurl.Http;
using BriteLio.Transport.Models.DiscoverPrinter;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Threading;
using System.Threading.Tasks;
using DalroTo.BriteLio.Powershell.Models;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.FindPrinter
{
    [Cmdlet(VerbsCommon.Remove, "MibeZaFindPrintersBlacklist")]
    [Alias("Remove-MibeZaDiscoveredPrinterBlacklist")]
    [OutputType(typeof(PrinterViewModel))]
    public class RemoveMibeZaFindPrintersBlacklist : CmdletBase<List<DiscoveredPrinter>, Void>
    {
        public RemoveMibeZaFindPrintersBlacklist() : base("FindPrinter", "Update")
        {

        }

        [Parameter(Mandatory = false, ValueFromPipeline = true, ParameterSetName = "array", Position = 0)]
        public DiscoveredPrinter[] Printer { get; set; }

        [Parameter(Mandatory = false, ValueFromPipeline = false, ParameterSetName = "ip", Position = 0)]
        public string[] IP { get; set; }

        protected override List<DiscoveredPrinter> CreateModelFromParams()
        {
            if (Printer != null)
            {
                // The returned list holds the piped items with Hide cleared, and ToList runs the
                // Select at once.
                return Printer.Select(p => { p.Hide = false; return p; }).ToList();
            }
            
            // When neither Printer nor IP is given, the list stays empty and an empty JSON array
            // is posted.
            var printers = new List<DiscoveredPrinter>();
            if (IP != null)
            {
                foreach (var ip in IP)
                {
                    printers.Add (new DiscoveredPrinter
                    {
                        IP = ip,
                        Hide = false
                    });
                }
            }
            return printers;
        }

        protected override async Task<Void> Execute(List<DiscoveredPrinter> param, CancellationToken ct)
        {
            // The List itself is posted here, while the hiding cmdlet posts an array; both
            // serialize as a JSON array.
            await FlurlClient.Request().PostJsonAsync(param, cancellationToken: ct);
            return null;
        }
    }
}
