/*
 * Adds a printer by posting a transport Printer as JSON through FlurlClient. CreateModelFromParams
 * takes its PrinterViewModel from one of three sources: a piped view model, a piped
 * DiscoveredPrinter, or the individual TCP, LPD or USB parameters. Execute maps the view model to
 * a Printer, using GetPrinterAddress to fill in only the address fields that belong to the chosen
 * backend. It reads the response as a ResultDictionary but does not use it.
 */
using System.Management.Automation;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;
using BriteLio.Transport.Models;
using BriteLio.Transport.Models.DiscoverPrinter;
using BriteLio.Transport.Models.Printing;
using DalroTo.BriteLio.Powershell.Models;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.Printer
{
    using Printer = global::BriteLio.Transport.Models.Printing.Printer;

    [Cmdlet(VerbsCommon.Add, "MibeZaPrinter")]
    // ReSharper disable UnusedAutoPropertyAccessor.Global
    public class AddPrinter : CmdletBase<PrinterViewModel, Void>
    {
        public AddPrinter() : base("Printer", "AddPrinter")
        {
        }

        /// <summary>
        /// -1 marks that no Id was given; CreateModelFromProperties turns it into a null Id.
        /// </summary>
        [Parameter(Mandatory = false, ParameterSetName = "TCP")]
        [Parameter(Mandatory = false, ParameterSetName = "LPD")]
        [Parameter(Mandatory = false, ParameterSetName = "USB")]
        public int Id { get; set; } = -1;

        [Parameter(Mandatory = false, ParameterSetName = "TCP")]
        [Parameter(Mandatory = false, ParameterSetName = "LPD")]
        [Parameter(Mandatory = false, ParameterSetName = "USB")]
        public string Driver { get; set; }

        [Parameter(Mandatory = true, ParameterSetName = "TCP")]
        [Parameter(Mandatory = true, ParameterSetName = "LPD")]
        [Parameter(Mandatory = true, ParameterSetName = "USB")]
        public string Name { get; set; }
        
        [Parameter(Mandatory = true, ParameterSetName = "TCP")]
        [Parameter(Mandatory = true, ParameterSetName = "LPD")]
        [Parameter(Mandatory = true, ParameterSetName = "USB")]
        public BackendType Backend { get; set; }

        [Parameter(Mandatory = true, ParameterSetName = "TCP")]
        [Parameter(Mandatory = true, ParameterSetName = "LPD")]
        public string Computer { get; set; }

        /// <summary>
        /// Bindable only in the TCP set, so in the LPD set it stays at 9100, and that value is
        /// still sent for an Lpr backend.
        /// </summary>
        [Parameter(Mandatory = false, ParameterSetName = "TCP")]
        public ushort TcpPort { get; set; } = 9100;

        [Parameter(Mandatory = true, ParameterSetName = "LPD")]
        public string Queue { get; set; }

        [Parameter(Mandatory = true, ParameterSetName = "USB")]
        public string UsbPort { get; set; }

        [Parameter(Mandatory = false, ValueFromPipeline = true, ParameterSetName = "FindPrinterPiped")]
        public DiscoveredPrinter Printer { get; set; }

        [Parameter(Mandatory = false, ValueFromPipeline = true, ParameterSetName = "pip")]
        public PrinterViewModel ViewModel { get; set; }

        protected override PrinterViewModel CreateModelFromParams()
        {
            // Sources are tried in a fixed order: a piped view model wins over a piped discovered
            // printer, which wins over the individual parameters.
            if (ViewModel != null)
                return ViewModel;

            if (Printer != null) 
                return CreateViewModelFromDiscoveredPrinter();
            
            return CreateModelFromProperties();
        }

        private PrinterViewModel CreateModelFromProperties()
        {
            // Id -1 becomes null; any other value is cast to ushort and keeps only its low 16
            // bits, so 65537 becomes 1.
            PrinterViewModel prn = new PrinterViewModel()
            {
                Id = (Id == -1 ? null as int? : (ushort) Id),
                Name = Name,
                Driver = Driver,
                Backend = Backend,
                Computer = Computer,
                TcpPort = TcpPort,
                Queue = Queue,
                UsbPort = UsbPort,
            };
            return prn;
        }

        /// <summary>
        /// A discovered printer always becomes a TCP printer on port 9100 at its IP. The driver
        /// falls back to Manufacturer when Model is null, empty or whitespace.
        /// </summary>
        private PrinterViewModel CreateViewModelFromDiscoveredPrinter()
        {
            return new PrinterViewModel()
            {
                Name = Printer.Name,
                Driver = string.IsNullOrWhiteSpace(Printer.Model) ? Printer.Manufacturer : Printer.Model,
                Backend = BackendType.Tcp,
                Computer = Printer.IP,
                TcpPort = 9100,
            };
        }

        protected override async Task<Void> Execute(PrinterViewModel param, CancellationToken ct)
        {
          
            Printer p = new Printer()
            {
                PrnUIdx = param.Id, 
                PrnName = param.Name,
                DrvName = param.Driver,
                Address = GetPrinterAddress(param)
            };
            // Flurl throws on a non-success status by default, so a rejected add surfaces as an
            // exception instead of a quiet return.
            await FlurlClient.Request().PostJsonAsync(p, cancellationToken: ct).ReceiveJson<ResultDictionary>();
            return null;
        }

        /// <summary>
        /// Backend is always copied. The switch then sets only the fields that backend uses, and
        /// any other backend value leaves just Backend set.
        /// </summary>
        private PrinterAddress GetPrinterAddress(PrinterViewModel param)
        {
            var address = new PrinterAddress
            {
                Backend = param.Backend,
            };
            // Backend is bound independently of the parameter set. For example, the TCP set with
            // Backend Usb produces an address whose UsbPort is null.
            switch (param.Backend)
            {
                case BackendType.Usb:
                    address.UsbPort = param.UsbPort;
                    break;
                case BackendType.Tcp:
                    address.Computer = param.Computer;
                    address.TcpPort = param.TcpPort;
                    break;
                // Lpr carries Computer, Queue and TcpPort.
                case BackendType.Lpr:
                    address.Computer = param.Computer;
                    address.Queue = param.Queue;
                    address.TcpPort = param.TcpPort;
                    break;
            }

            return address;
        }
    }
}
