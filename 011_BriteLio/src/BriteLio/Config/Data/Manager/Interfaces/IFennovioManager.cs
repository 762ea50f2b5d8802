/*
 * Defines the Fennovio flow: get a link and code, poll with them for a token, then register or
 * publish printers with that token. It also starts, unregisters, re-registers with CUPS and checks
 * the consistency of printers. It builds an lp info cache and reads or deletes proxy error files
 * for each printer.
 */
using BriteLio.Fennovio.Lib.Model;
using BriteLio.Transport.Models.Printing;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace BriteLio.Config.Data.Manager.Interfaces
{
    public interface IFennovioManager
    {
        Task<LinkAndCodeResponse> GetLinkAndCode(CancellationToken ct);
        Task<FennovioTokenResponse> PollToken(LinkAndCodeResponse data, CancellationToken ct);
        Task PublishPrinters(string userToken, CancellationToken ct);
        /// <summary>
        /// The two RefreshToken overloads differ: one acts on a printer list, the other takes a
        /// single id string and returns a string.
        /// </summary>
        Task RefreshToken(List<Printer> pconf, CancellationToken ct);
        Task<string> RefreshToken(string uuid, CancellationToken ct);
        Task RegisterPrinters(PrinterConfig printerConfig, string Token, CancellationToken ct);
        Task StartPrinters(bool WithoutRefreshAfterBoot, CancellationToken ct = default);
        Task UnregisterPrinter(Printer printer, bool fDeletePrinter, CancellationToken ct);
        Task RegisterCupsPrinter(Printer p, bool UpdateDriver);
        Task GenerateLpInfoCache();
        bool FennovioTokenFileNeedsRefresh(Printer printer);
        void DeleteProxyErroFiles(Printer printer);
        bool ReadProxyPrinterErrorForUi(Printer printer);
        Task CheckConsistency(List<Printer> printers, CancellationToken ct);
    }
}
