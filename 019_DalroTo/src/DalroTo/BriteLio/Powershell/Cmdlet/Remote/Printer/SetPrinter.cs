/*
 * Edits one printer's settings in the printer configuration by read-modify-write. GetOrigin reads
 * the full PrinterConfig with "GetConfig", and CreateModelFromParams finds the target printer
 * inside Origin and changes it in place, so returning Origin carries the change. Execute posts the
 * whole config through the "SetConfig" client and returns the server's ResultDictionary. The
 * target is picked by a piped PrinterViewModel, by ById or by ByName; in the last two sets the
 * other parameters carry the new values.
 */
using Flurl.Http;
using BriteLio.Transport.Models.Printing;
using System.Linq;
using System.Management.Automation;
using DalroTo.BriteLio.Powershell.Models;
using System.Threading;
using System.Threading.Tasks;
using BriteLio.Transport.Models;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.Printer
{
    [Cmdlet(VerbsCommon.Set, "MibeZaPrinter")]

    public class SetPrinter : CmdletBase<PrinterConfig, ResultDictionary>
    {
        /// <summary>
        /// In the piped set this object both picks the printer, through its Id, and supplies every
        /// new value.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = "piped", ValueFromPipeline = true)]
        public PrinterViewModel Printer { get; set; }

        [Parameter(Mandatory = true, ParameterSetName = "ById", ValueFromPipeline = true)]
        public ushort? ById { get; set; }

        [Parameter(Mandatory = true, ParameterSetName = "ByName", ValueFromPipeline = true)]
        public string ByName { get; set; }

        [Parameter(Mandatory = false, ParameterSetName = "ById")]
        [Parameter(Mandatory = false, ParameterSetName = "ByName")]
        public string Driver { get; set; }

        /// <summary>
        /// Id is bound only in the ByName set, so only that set can change a printer's PrnUIdx; in
        /// the piped set, Id is the very value that found the printer.
        /// </summary>
        [Parameter(Mandatory = false, ParameterSetName = "ByName")]
        public ushort? Id { get; set; }

        /// <summary>
        /// Name is bound only in the ById set, so renaming goes through ById, for example -ById 3
        /// -Name Lab renames printer 3.
        /// </summary>
        [Parameter(Mandatory = false, ParameterSetName = "ById")]
        public string Name { get; set; }

        [Parameter(Mandatory = false, ParameterSetName = "ById")]
        [Parameter(Mandatory = false, ParameterSetName = "ByName")]
        public BackendType? Backend { get; set; }

        [Parameter(Mandatory = false, ParameterSetName = "ById")]
        [Parameter(Mandatory = false, ParameterSetName = "ByName")]
        public string Computer { get; set; }

        [Parameter(Mandatory = false, ParameterSetName = "ById")]
        [Parameter(Mandatory = false, ParameterSetName = "ByName")]
        public string Queue { get; set; }

        [Parameter(Mandatory = false, ParameterSetName = "ById")]
        [Parameter(Mandatory = false, ParameterSetName = "ByName")]
        public string UsbPort { get; set; }

        [Parameter(Mandatory = false, ParameterSetName = "ById")]
        [Parameter(Mandatory = false, ParameterSetName = "ByName")]
        public ushort? TcpPort { get; set; }

        public SetPrinter() : base("Printer", "SetConfig")
        {

        }

        public override async Task<PrinterConfig> GetOrigin(CancellationToken ct)
        {
            return await GetOriginAsync<PrinterConfig>("GetConfig", ct);
        }

        protected override PrinterConfig CreateModelFromParams()
        {
            var toUpdate = SelectPrinterFromOrigin();

            // SelectPrinterFromOrigin returns null when Origin has no printers or nothing matches,
            // and UpdatePrinter reads members of its argument without a null check.
            CmdletUtility.ThrowIfNotFound(toUpdate, "Printer not found");
            UpdatePrinter(toUpdate);

            return Origin;
        }

        private global::BriteLio.Transport.Models.Printing.Printer SelectPrinterFromOrigin()
        {
            // The lifted comparison is false when Origin or Printers is null, so a missing or
            // empty list returns null without trying any selector.
            if (Origin?.Printers?.Count() > 0)
            {
                if (ById != null)
                {
                    return GetPrinterById();
                }
                else if (ByName != null)
                {
                    return GetPrinterByName();
                }
                else if (Printer != null)
                {
                    return GetPrinterByPiped();
                }
            }
            return null;
        }

        private global::BriteLio.Transport.Models.Printing.Printer GetPrinterById()
        {
            // SingleOrDefault throws if more than one printer matches, so duplicate indexes or
            // names stop the update.
            return Origin.Printers.SingleOrDefault(p => p.PrnUIdx == ById);
        }

        private global::BriteLio.Transport.Models.Printing.Printer GetPrinterByName()
        {
            return Origin.Printers.SingleOrDefault(p => p.PrnName == ByName);
        }

        private global::BriteLio.Transport.Models.Printing.Printer GetPrinterByPiped()
        {
            return Origin.Printers.SingleOrDefault(p => p.PrnUIdx == Printer.Id);
        }

        protected override async Task<ResultDictionary> Execute(PrinterConfig config, CancellationToken ct)
        {
            return await FlurlClient.Request().PostJsonAsync(config, cancellationToken: ct).ReceiveJson<ResultDictionary>();
        }

        private void UpdatePrinter(global::BriteLio.Transport.Models.Printing.Printer toUpdate)
        {
            // Each value takes the first non-null of the piped object, the matching parameter and
            // the stored value, so a parameter left out keeps the stored setting; for example,
            // -ByName A -Driver X changes only DrvName.
            toUpdate.PrnUIdx = Printer?.Id ?? (int?)Id ?? toUpdate.PrnUIdx;
            toUpdate.PrnName = Printer?.Name ?? Name ?? toUpdate.PrnName;
            toUpdate.DrvName = Printer?.Driver ?? Driver ?? toUpdate.DrvName;

            // The Address members follow the same order. In the piped set, a null field on the
            // object falls through to a parameter that set cannot bind, so the stored value stays.
            toUpdate.Address.Backend = Printer?.Backend ?? Backend ?? toUpdate.Address.Backend;
            // TcpPort has no default, so in the ById and ByName sets the stored port is
            // kept unless another port is passed.
            toUpdate.Address.TcpPort = Printer?.TcpPort ?? TcpPort ?? toUpdate.Address.TcpPort;
            toUpdate.Address.Computer = Printer?.Computer ?? Computer ?? toUpdate.Address.Computer;
            toUpdate.Address.Queue = Printer?.Queue ?? Queue ?? toUpdate.Address.Queue;
            toUpdate.Address.UsbPort = Printer?.UsbPort ?? UsbPort ?? toUpdate.Address.UsbPort;
        }
    }
}
