/*
 * Fetches the USB printers currently connected to the device with a GET request and emits each one
 * as its own pipeline object.
 */
using System.Management.Automation;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;
using BriteLio.Common.Extensions;
using BriteLio.Transport.Models;
using BriteLio.Transport.Models.Printing;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.Printer
{
    [Cmdlet(VerbsCommon.Get,"MibeZaAvailableUSB")]
    [OutputType(typeof(ConnectedUsbPrinter))]
    public class GetAvailableUsb : CmdletBase<Void, ConnectedUsbPrinters>
    {
        public GetAvailableUsb() : base("Printer", "GetConnectedUsbPrinters")
        {
        }

        protected override async Task<ConnectedUsbPrinters> Execute(Void param, CancellationToken ct)
        {
            return await FlurlClient.Request().GetJsonAsync<ConnectedUsbPrinters>(cancellationToken: ct);
        }

        protected override void ProcessResult(ConnectedUsbPrinters result)
        {
            // Each printer is written individually, so the pipeline receives ConnectedUsbPrinter
            // items rather than the ConnectedUsbPrinters wrapper.
            foreach (ConnectedUsbPrinter prn in  result.Printers.ToArrayOptimized())
                WriteObject(prn);
        }
    }
}
