/*
 * Removes a printer from the printer configuration by read-modify-write. GetOrigin fetches the
 * whole PrinterConfig with "GetConfig", and CreateModelFromParams filters the chosen printer out
 * of Origin and then repairs the default printer. Execute posts the full config back through the
 * "SetConfig" client. The printer is chosen by Id, by Name or by a piped PrinterViewModel.
 */
using Flurl.Http;
using BriteLio.Transport.Models;
using BriteLio.Transport.Models.Printing;
using System.Linq;
using System.Management.Automation;
using DalroTo.BriteLio.Powershell.Models;
using System.Threading;
using System.Threading.Tasks;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.Printer
{
    [Cmdlet(VerbsCommon.Remove, "MibeZaPrinter")]

    public class RemPrinter : CmdletBase<PrinterConfig, Void>
    {
        [Parameter(Mandatory = true, ValueFromPipeline = true, ParameterSetName = "manual1", Position = 0)]
        public ushort Id { get; set; }

        [Parameter(Mandatory = true, ValueFromPipeline = true, ParameterSetName = "manual2", Position = 0)]
        public string Name { get; set; }

        [Parameter(Mandatory = false, ValueFromPipeline = true, ParameterSetName = "object1", Position = 0)]
        public PrinterViewModel Printer { get; set; } = new PrinterViewModel(); 

        public RemPrinter() : base("Printer", "SetConfig")
        {

        }

        public override async Task<PrinterConfig> GetOrigin(CancellationToken ct)
        {
            return await GetOriginAsync<PrinterConfig>("GetConfig", ct);
        }
        
        protected override PrinterConfig CreateModelFromParams()
        {
            var conf = RemovePrinter(Origin);
            conf = SetDefaultPrinter(conf);
            return conf;
        }

        private PrinterConfig RemovePrinter(PrinterConfig config)
        {

            // The checks run in the order Id, Name, Printer, and only the first that applies
            // filters the list; an Id of 0 equals default(ushort) and counts as not given.
            if (Id != default(ushort))
            {
                // Where yields a filtered sequence that replaces Printers, so when no entry
                // matches, nothing changes.
                config.Printers = config.Printers.Where(p => p.PrnUIdx != Id);
            }
            else if(!string.IsNullOrWhiteSpace(Name))
            {
                config.Printers = config.Printers.Where(p => p.PrnName != Name);
            }
            else if(Printer != null)
            {
                config.Printers = config.Printers.Where(p => p.PrnUIdx != Printer.Id);
            }
                
            return config;
        }

        private PrinterConfig SetDefaultPrinter(PrinterConfig config)
        {
            // If the default printer survived the removal, the config is kept as it is. Otherwise
            // the first remaining printer becomes the default, or 1 when none remain. For example,
            // with printers 1, 2, 3, default 2 and printer 2 removed, the default becomes 1.
            var def = config.Printers.FirstOrDefault(p => p.PrnUIdx == config.DefaultPrinter);
            if (def != null)
                return config;

            config.DefaultPrinter = config.Printers.Any() ?  config.Printers.First().PrnUIdx : 1;
            return config;
        }

        protected override async Task<Void> Execute(PrinterConfig config, CancellationToken ct)
        {
            await FlurlClient.Request().PostJsonAsync(config, cancellationToken: ct);
            return new Void();
        }
    }
}
