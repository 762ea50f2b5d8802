/*
 * Marks discovered printers as hidden by sending them to the server with Hide set to true.
 * CreateModelFromParams builds the list either from piped DiscoveredPrinter objects or from bare
 * IP strings. Execute posts that list as a JSON array through the client set up for the
 * "FindPrinter"/"Update" pair.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;
using BriteLio.Transport.Models.DiscoverPrinter;
using DalroTo.BriteLio.Powershell.Models;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.FindPrinter
{
    [Cmdlet(VerbsCommon.Add, "MibeZaFindPrintersBlacklist")]
    [Alias("Add-MibeZaDiscoveredPrinterBlacklist")]
    [OutputType(typeof(PrinterViewModel))]
    public class AddMibeZaFindPrintersBlacklist : CmdletBase<List<DiscoveredPrinter>, Void>
    {
        public AddMibeZaFindPrintersBlacklist() : base("FindPrinter", "Update")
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
                // ToList runs the Select at once, so Hide is set on every piped printer before the
                // list is returned.
                return Printer.Select(p => { p.Hide = true; return p; }).ToList();
            }
            else
            {
                if (IP == null)
                {
                    // With neither parameter bound, an empty list is returned and Execute still
                    // posts it.
                    return new List<DiscoveredPrinter>();
                }
                var printers = new List<DiscoveredPrinter>();

                // Each IP string becomes one entry with only IP and Hide filled in, so -IP a,b
                // yields two entries, both with Hide = true.
                printers.AddRange(
                    IP.Select(ip => new DiscoveredPrinter
                        {
                            IP = ip,
                            Hide = true
                        }
                    ));
     
                return printers;
            }
        }

        protected override async Task<Void> Execute(List<DiscoveredPrinter> param, CancellationToken ct)
        {
            await FlurlClient.Request().PostJsonAsync(param.ToArray(), cancellationToken: ct);
            return null;
        }
    }
}
