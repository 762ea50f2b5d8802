/*
 * Lists discovered printers with one GET through the "FindPrinter"/"GET" client. Search, paging,
 * sort and visibility options go out as query parameters, and the reply is read as a
 * DiscoverConfig whose printers are written to the pipeline.
 */
using Flurl.Http;
using BriteLio.Transport.Models.DiscoverPrinter;
using System.Management.Automation;
using System.Threading;
using System.Threading.Tasks;
using DalroTo.BriteLio.Powershell.Models;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.FindPrinter
{
    [Cmdlet(VerbsCommon.Get, "MibeZaFindPrinters")]
    [Alias("Get-MibeZaDiscoveredPrinter")]
    [OutputType(typeof(PrinterViewModel))]
    public class GetMibeZaFindPrinters : CmdletBase<Void, DiscoverConfig>
    {
        public GetMibeZaFindPrinters() : base("FindPrinter", "GET")
        {

        }

        [Parameter(Mandatory = false, ValueFromPipeline = false)]
        public string Search { get; set; }

        [Parameter(Mandatory = false, ValueFromPipeline = false)]
        public int Index { get; set; }

        /// <summary>
        /// Count defaults to int.MaxValue and Index to 0, so without paging options the request
        /// starts at the first entry and asks for as many as an int can count.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipeline = false)]
        public int Count { get; set; } = int.MaxValue;

        [Parameter(Mandatory = false, ValueFromPipeline = false)]
        public string SortBy { get; set; } = "Name";

        [Parameter(Mandatory = false, ValueFromPipeline = false)]
        public bool Ascend { get; set; } = true;

        /// <summary>
        /// Nullable, so besides true and false it has a third, unset state.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipeline = false)]
        public bool? ShowHidden { get; set; }

        protected override async Task<DiscoverConfig> Execute(Void param, CancellationToken ct)
        {
            // Each query parameter name comes from the property name through nameof, so renaming a
            // property also renames what the server receives.
            return await FlurlClient.Request()
                .SetQueryParam(nameof(Search), Search)
                .SetQueryParam(nameof(Index), Index)
                .SetQueryParam(nameof(Count), Count)
                .SetQueryParam(nameof(SortBy), SortBy)
                .SetQueryParam(nameof(Ascend), Ascend)
                .SetQueryParam(nameof(ShowHidden), ShowHidden)
                .GetJsonAsync<DiscoverConfig>(cancellationToken: ct);
        }

        protected override void ProcessResult(DiscoverConfig result)
        {
            // Printers are written one at a time rather than as a single collection object.
            foreach(var printer in result.Printers)
            {
                WriteObject(printer);
            }
        }
    }
}
