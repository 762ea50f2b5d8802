/*
 * Manages cloud printing for the configured printers. It runs the device sign-in by getting a link
 * and code and then polling for a token. It registers printers with the cloud service, with CUPS
 * and with an IPP proxy, and keeps each printer's device token under an hour old. Printer records
 * are loaded and saved through the internal printer backend, and each Printer's FennovioState and
 * ProxyState carry results from one step to the filters of the next. Per-printer files under
 * /var/dalroto/fennovio hold the registration result, the certificate, error codes and a
 * device-id-to-cloud-id mapping, while /tmp/fennovio holds token.txt, error files and deletion
 * flags. StartPrinters refreshes or checks tokens, registers CUPS printers again and restarts the
 * proxy, and PublishPrinters decides whether RegisterPrinters must run.
 */
using System.Runtime.CompilerServices;
using Flurl.Http;
using BriteLio.Common.Logging;
using BriteLio.Config.Data.Backend.Fennovio;
using BriteLio.Config.Data.Backend.Service;
using BriteLio.Config.Data.Backend.DalroTo;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Config.Hosting;
using BriteLio.Fennovio.Lib.Exceptions;
using BriteLio.Fennovio.Lib.Model;
using BriteLio.Transport.Models.Printing;

namespace BriteLio.Config.Data.Manager;


/// <summary>
/// Coordinates sign-in, cloud registration, CUPS and IPP proxy setup, and token refresh.
/// Per-printer state lives in files under /var/dalroto/fennovio and /tmp/fennovio, keyed by cloud id.
/// </summary>
public class FennovioManager : IFennovioManager
{
    /// <summary>
    /// Client identifier passed to every token backend call and to cloud registration in this
    /// class.
    /// </summary>
    private const string clientId = "YOUR_CLIENT_ID";
    private readonly ICupsBackend _cupsBackend;
    private readonly IHost _host;
    private readonly ILogHandler _log;
    private readonly IFennovioShellInteractor _fennovioShell;
    private readonly IInternalPrinterBackend _printerBackend;
    private readonly IIppProxyBackend _proxyBackend;
    private readonly IFennovioPrinterRegisterBackend _registerBackend;
    private readonly IFennovioTokenBackend _tokenBackend;

    /// <summary>
    /// Takes all collaborators by injection; the log handler is created per instance from the log
    /// service, tagged with this type.
    /// </summary>
    public FennovioManager(IFennovioTokenBackend backend,
        IFennovioPrinterRegisterBackend registerBackend,
        IInternalPrinterBackend printerBackend,
        ICupsBackend cupsBackend,
        IIppProxyBackend proxyBackend,
        ILogService logService,
        IFennovioShellInteractor fennovioShell,
        IHost host)
    {
        _tokenBackend = backend;
        _registerBackend = registerBackend;
        _printerBackend = printerBackend;
        _cupsBackend = cupsBackend;
        _proxyBackend = proxyBackend;
        _fennovioShell = fennovioShell;
        _log = logService.GetHandler<FennovioManager>(this);
        _host = host;
    }


    /// <summary>
    /// Starts the device sign-in by asking the token backend for a link and code under the fixed
    /// client id; the result is the input PollToken needs.
    /// </summary>
    public async Task<LinkAndCodeResponse> GetLinkAndCode(CancellationToken ct)
    {
        return await _tokenBackend.GetLinkAndToken(clientId, ct);
    }

    /// <summary>
    /// Makes one polling attempt. Cancellation is checked only before the call, since the backend
    /// poll is not given the token. Any exception is logged and swallowed, so null comes back both
    /// when no token is issued yet and when the call failed.
    /// </summary>
    public async Task<FennovioTokenResponse?> PollToken(LinkAndCodeResponse data, CancellationToken ct)
    {
        _log.Information("PollToken");
        ct.ThrowIfCancellationRequested();
        FennovioTokenResponse? token = null;
        try
        {
            token = await _tokenBackend.PollToken(data, clientId);
        }
        catch (Exception ex)
        {
            _log.Error(new { ex.Message, token });
        }

        return token;
    }

    public async Task PublishPrinters(string userToken, CancellationToken ct)
    {
        _log.Information("PublishPrinters");
        try
        {
            // ToList copies only the list, so the checks below change the same Printer objects
            // that RegisterPrinters later filters from config.
            var config = _printerBackend.LoadData();
            var printers = config?.Printers?.ToList();

            // The || short-circuits. When the first check is true, ExistsPrintersWithDeletedFennovioId
            // is not called, so its deleted-flag and no-subscription unregistering does not run on
            // this pass.
            if (ExistsPrintersforFennovioRegistration(printers, true)
                || await ExistsPrintersWithDeletedFennovioId(printers, ct))
                await RegisterPrinters(config!, userToken, ct);
            else
            {
                _log.Information("Publish canceled : no printers for register");
                return;
            }

            // Writes the same printer list back, carrying the states set by the checks and by
            // RegisterPrinters.
            SavePrinters(config, printers);
            _log.Information("FENNOVIO:PollToken:(return now ))");
        }
        catch (Exception ex)
        {
            // Any failure, including a null printer list reaching the checks, is logged and not
            // rethrown.
            _log.Error(new { ex.Message, ex });
        }
    }

    /// <summary>
    /// Removes the proxy error file in both the persistent and the temporary folder so an old error
    /// is not read again; StartPrinters does this before restarting the proxy.
    /// </summary>
    public void DeleteProxyErroFiles(Printer printer)
    {
        _host.FileSystem.DeleteIfExists($"/var/dalroto/fennovio/{printer.FennovioCloudDeviceId}/printererror.txt");
        _host.FileSystem.DeleteIfExists($"/tmp/fennovio/{printer.FennovioCloudDeviceId}/printererror.txt");
    }

    /// <summary>
    /// Maps the proxy error files to UI state; returns false for the throttling and unregistered
    /// cases and true otherwise. The /tmp file is checked first for refresh-token and throttling
    /// errors, so those win over anything in /var.
    /// </summary>
    public bool ReadProxyPrinterErrorForUi(Printer printer)
    {

        var printererror =
            FennovioPrinterErrors.ReadProxyErrorIfExists($"/var/dalroto/fennovio/{printer.FennovioCloudDeviceId}/printererror.txt");
        var printererror1 = FennovioPrinterErrors.ReadProxyErrorIfExists($"/tmp/fennovio/{printer.FennovioCloudDeviceId}/printererror.txt");
        if (printererror1 == FennovioPrinterState.ErrorProxyRefreshToken)
        {
            printer.FennovioState = FennovioPrinterState.ErrorProxyRefreshToken;

            printer.ProxyState = FennovioProxyState.Running;
            return true;
        }

        if (printererror1 == FennovioPrinterState.ErrorProxyTooManyRefreshCalls)
        {
            printer.FennovioState = FennovioPrinterState.ErrorProxyTooManyRefreshCalls;
            printer.ProxyState = FennovioProxyState.Throttled;
            return false;
        }

        // A missing subscription in /var or an unregister error in /tmp clears both ids in memory
        // only; the files stay. The state assigned last is PrinterRemoteDeleted, so that is what
        // the caller sees.
        if (printererror == FennovioPrinterState.ErrorNoSubscription
            || printererror1 == FennovioPrinterState.ErrorProxyUnregister)
        {
            printer.FennovioState = FennovioPrinterState.ErrorNoSubscription;
            printer.FennovioCloudDeviceId = null;
            printer.FennovioDeviceId = null;
            printer.FennovioState = FennovioPrinterState.PrinterRemoteDeleted;
            printer.ProxyState = FennovioProxyState.TokenError;
            return false;
        }

        // Otherwise the /var code is copied first and the /tmp code second, so when both hold a
        // code the /tmp one is kept. Example: /var FailProxyRegister with /tmp Undefined leaves
        // FailProxyRegister.
        if (printererror != FennovioPrinterState.Undefined)
            printer.FennovioState = printererror;

        if (printererror1 != FennovioPrinterState.Undefined)
            printer.FennovioState = printererror1;

        // A token-file scan failure in /tmp also reports the printer as remotely deleted with a
        // token error, and the method still returns true.
        if (printererror1 == FennovioPrinterState.FailScanTokenFile)
        {
            printer.FennovioState = FennovioPrinterState.PrinterRemoteDeleted;
            printer.ProxyState = FennovioProxyState.TokenError;
        }

        return true;
    }

    /// <summary>
    /// Returns false when the printer must not be refreshed. RefreshToken skips such printers, and
    /// CheckConsistency marks their proxy Stopped. The unregister branches clear only FennovioDeviceId,
    /// not FennovioCloudDeviceId.
    /// </summary>
    private async Task<bool> ReadProxyPrinterErrorCodeUI(Printer printer, CancellationToken ct)
    {
        // When the cloud id is null the interpolated paths contain an empty segment, such as
        // /tmp/fennovio//printererror.txt, and they are read before the null check further down.
        var printererror =
            FennovioPrinterErrors.ReadProxyErrorIfExists($"/var/dalroto/fennovio/{printer.FennovioCloudDeviceId}/printererror.txt");
        var printererror1 = FennovioPrinterErrors.ReadProxyErrorIfExists($"/tmp/fennovio/{printer.FennovioCloudDeviceId}/printererror.txt");
        _log.Information("FennovioManager : Refreshtoken "
                         + printer.PrnName + " " + printererror + " " + printererror1);
        // Each unregister branch awaits the backend call before changing state, so if
        // unregistering throws, the state is left unchanged and the exception reaches the caller's
        // catch.
        if (printererror == FennovioPrinterState.FailScanTokenFile)
        {

            _log.Information("FennovioManager : Refreshtoken " + printer.PrnName + "Reset1 (unregister)");
            await _registerBackend.UnregisterPrinter(printer, ct);
            printer.FennovioState = FennovioPrinterState.Undefined;
            printer.FennovioDeviceId = null;
            return false;
        }

        // Also covers a registration failure recorded in /var and a scan failure recorded only in
        // /tmp; the outcome matches the branch above apart from the log text.
        if (printererror == FennovioPrinterState.FailProxyRegister
            || printererror == FennovioPrinterState.FailScanTokenFile
            || printererror1 == FennovioPrinterState.FailScanTokenFile)
        {
            _log.Information("FennovioManager : Refreshtoken " + printer.PrnName + " Reset2 (unregister)");
            await _registerBackend.UnregisterPrinter(printer, ct);
            printer.FennovioState = FennovioPrinterState.Undefined;
            printer.FennovioDeviceId = null;
            return false;
        }

        // Unlike the branches above, FennovioDeviceId is kept here, and the state records the
        // missing subscription, which ExistsPrintersWithDeletedFennovioId later counts.
        if (printererror == FennovioPrinterState.ErrorNoSubscription)
        {
            _log.Information("FennovioManager : PrinterRemoteDelete " + printer.PrnName + " Reset3 (unregister)");
            await _registerBackend.UnregisterPrinter(printer, ct);
            printer.FennovioState = FennovioPrinterState.ErrorNoSubscription;
            _log.Information(new { printer.FennovioState, printer.PrnName });
            return false;
        }

        // No unregister call is made without a cloud id; the printer is only reset to Undefined so
        // that registration picks it up again.
        if (printer.FennovioCloudDeviceId == null)
        {
            printer.FennovioState = FennovioPrinterState.Undefined;
            _log.Information(new { printer.PrnName, printer.FennovioCloudDeviceId, printer.FennovioDeviceId, printer.FennovioState });
            return false;
        }

        return true;
    }

    /// <summary>
    /// Runs instead of a token refresh: per printer it reads the proxy error files and validates
    /// the stored registration files without refreshing tokens. A failure on one printer does not
    /// stop the loop.
    /// </summary>
    public async Task CheckConsistency(List<Printer> printers, CancellationToken ct)
    {
        foreach (var printer in printers)
            try
            {
                // FennovioCheckTokenConsistency reports problems by throwing rather than returning
                // false. That lands in the catch below, which clears both ids so the printer is
                // registered again from scratch.
                if (!await ReadProxyPrinterErrorCodeUI(printer, ct))
                    printer.ProxyState = FennovioProxyState.Stopped;
                if (!await FennovioCheckTokenConsistency(printer, ct))
                    printer.ProxyState = FennovioProxyState.Stopped;
            }
            catch (Exception ex)
            {
                // Undefined makes ExistsPrintersforFennovioRegistration move the printer to
                // FennovioRegistration on the next publish.
                printer.FennovioState = FennovioPrinterState.Undefined;
                printer.ProxyState = FennovioProxyState.Stopped;
                printer.FennovioDeviceId = null;
                printer.FennovioCloudDeviceId = null;
                _log.Error(new { Message = "Error CheckConsistency", ex, printer.FennovioState });
            }
    }

    /// <summary>
    /// Refreshes tokens printer by printer, each in its own try so one failure does not abort the
    /// rest. Printers whose error files call for a reset are skipped.
    /// </summary>
    public async Task RefreshToken(List<Printer> printers, CancellationToken ct)
    {
        _log.Information("RefreshToken");

        foreach (var printer in printers)
            try
            {
                if (!await ReadProxyPrinterErrorCodeUI(printer, ct))
                    continue;

                var fTryAgain = false;
                try
                {
                    // Both branches end at TokenRefreshed, which the second filter in
                    // RegisterPrinters excludes from registration; the DoRefreshToken state set
                    // inside RefreshFennovioToken is overwritten here.
                    if (FennovioTokenFileNeedsRefresh(printer))
                    {
                        _log.Information(new { Message = "Refreshing token  ", printer.PrnName });
                        await RefreshFennovioToken(printer, ct);
                        printer.FennovioState = FennovioPrinterState.TokenRefreshed;
                        continue;
                    }

                    _log.Information(new { Message = "token is up to date for ", printer.PrnName });
                    printer.FennovioState = FennovioPrinterState.TokenRefreshed;
                    continue;
                }
                catch (FlurlHttpTimeoutException ex)
                {
                    _log.Information(new { Response = await ex.GetResponseStringAsync(), ex.Message });
                    _log.Error("Error Refrest token (1a)" + ex);
                    _log.Error("Error Refrest token (3a)" + ex.StackTrace);
                }
                catch (FlurlHttpException ex)
                {
                    HandleException(printer, ex);
                }
                catch (FennovioException ex)
                {
                    // Throttling puts the printer in ErrorToken and makes the loop pause five
                    // seconds before the next printer.
                    if (ex.ErrorCode == FennovioErrorCode.Throttling)
                    {
                        printer.FennovioState = FennovioPrinterState.ErrorToken;
                        _log.Error(new
                        {
                            Message = "Token error.(thorttling detected", ex.ErrorCode, printer.FennovioState,
                            ex.InnerException
                        });
                        fTryAgain = true;
                    }

                    else if (ex.ErrorCode == FennovioErrorCode.FailScanTokenFile)
                    {
                        // A token-file scan failure unregisters the printer in the cloud and
                        // clears its device id; the cloud id stays, so its file paths still
                        // resolve.
                        _log.Error(new
                        {
                            Message = "Token / cert error.(printer reset 1)", ex.ErrorCode, printer.FennovioState,
                            ex.InnerException
                        });
                        await _registerBackend.UnregisterPrinter(printer, ct);
                        printer.FennovioState = FennovioPrinterState.PrinterRemoteDeleted;
                        printer.FennovioDeviceId = null;
                    }
                    else
                    {
                        _log.Error(new
                        {
                            Message = "Token Error (other error.)", ex.ErrorCode, printer.FennovioState,
                            ex.InnerException
                        });
                        // Other service errors leave the ids in place and only mark the printer
                        // remotely deleted.
                        printer.FennovioState = FennovioPrinterState.PrinterRemoteDeleted;
                    }
                }
                catch (Exception ex)
                {
                    // Covers failures such as a missing certificate or registration result; the
                    // state RefreshFennovioToken set for them is replaced by Undefined.
                    printer.FennovioState = FennovioPrinterState.Undefined;
                    _log.Error(new { Message = "Error refresh token (reset id)", ex, printer.FennovioState });
                }
                if (fTryAgain)
                {
                    // Cancelling ct during this delay throws, which the outer catch turns into
                    // Undefined for this printer before the loop moves on.
                    await Task.Delay(TimeSpan.FromSeconds(5), ct);
                    continue;
                }
                    
                continue;
            }
            catch (Exception ex)
            {
                // Reached by failures from ReadProxyPrinterErrorCodeUI, such as a failed
                // unregister call, and by a cancelled delay.
                printer.FennovioState = FennovioPrinterState.Undefined;
                _log.Error(new { Message = "Error refresh token (reset id)", ex, printer.FennovioState });
            }
    }
    private static readonly SemaphoreSlim Semaphore = new(1);

    /// <summary>
    /// Refreshes the token for one printer found by its cloud id string and returns the new token,
    /// or null when token.txt is younger than an hour. Text that is not a GUID makes the Guid
    /// constructor throw FormatException; the empty GUID is rejected explicitly.
    /// </summary>
    public async Task<string?> RefreshToken(string uuid, CancellationToken ct)
    {
        _log.Information("RefreshToken");
        if (string.IsNullOrWhiteSpace(uuid))
            throw new ArgumentException("uuid cant be empty");
        var id = new Guid(uuid);
        if (id.Equals(Guid.Empty))
            throw new ArgumentException();

        var data = _printerBackend.LoadData();
        // Only the loaded printers are searched, and the state changes RefreshFennovioToken makes
        // are not saved here.
        var printer = data?.Printers?.FirstOrDefault(p => p.FennovioCloudDeviceId.Equals(id));
        try
        {
            var token = await RefreshFennovioToken(printer, ct);
            _log.Information("Refersh token done");
            return token;
        }
        catch (Exception ex)
        {
            _log.Error("FENNOVIO:REGISTER (Call RefresToken (done))) fail..." + ex);
            // The failure is logged and rethrown to the caller, unlike the batch refresh, which
            // absorbs errors.
            throw ex;
        }
    }

    
    /// <summary>
    /// Refreshes printers that already have a cloud id, selects what still needs registering, then
    /// registers those with the cloud service, CUPS and the IPP proxy in that order. Only printers
    /// with a CUPS driver are considered.
    /// </summary>
    public async Task RegisterPrinters(PrinterConfig printerConfig, string userToken, CancellationToken ct)
    {
        try
        {
            _log.Information("RegisterPrinters");
            // First pass: refresh only printers that already have a cloud id and a CUPS driver.
            // Refresh may set FennovioState to TokenRefreshed, which the second filter below excludes.
            var printers = printerConfig?.Printers?.Where(printer =>
                    printer.FennovioCloudDeviceId != null && !string.IsNullOrWhiteSpace(printer.CupsDriver))
                .ToList();
            if (printers is {Count: > 0})
                await RefreshToken(printers, ct);
            // Second pass: a printer is registered only if it is not TokenRefreshed, its proxy is
            // not Running and it has a CUPS driver. Example: a printer whose refresh threw and
            // left ProxyNotRefreshable, with a proxy not Running, passes and is registered again.
            printers = printerConfig?.Printers?.Where(printer =>
                    (printer.FennovioState != FennovioPrinterState.TokenRefreshed)
                    && printer.ProxyState != FennovioProxyState.Running && !string.IsNullOrWhiteSpace(printer.CupsDriver))
                .ToList();
            if (printers is not {Count: > 0})
            {
                _log.Information("FENNOVIO:REGISTER[no printers for refresh]");
                return;
            }

            // Each stage has its own try; when a stage throws, the list from the previous stage is
            // handed on unchanged, so CUPS and the proxy still run.
            try
            {
                _log.Information("FENNOVIO:REGISTER RegisterPrinters");
                printers = await _registerBackend.RegisterPrinters(printers, userToken, clientId, ct);
            }
            catch (Exception ex)
            {
                _log.Error("FENNOVIO:REGISTER (done registerBackend)" + ex);
            }

            try
            {
                _log.Information("FENNOVIO:REGISTER (Call Cups Register))");
                printers = await _cupsBackend.RegisterPrinter(printers);
            }
            catch (Exception ex)
            {
                _log.Error("FENNOVIO:REGISTER (done registerBackend)" + ex);
            }

            try
            {
                _log.Information("FENNOVIO:REGISTER (Call Register (final)))");
                // Nothing is saved here; PublishPrinters persists the config after this returns.
                await _proxyBackend.RegisterPrinter(printers, _log);
            }
            catch (Exception ex)
            {
                _log.Error("FENNOVIO:REGISTER (Call Register (done)))Fail..." + ex);
            }
        }
        catch (Exception ex)
        {
            _log.Error("FENNOVIO:REGISTER (Call Register (done)))Fail..." + ex);
        }
    }

    /// <summary>
    /// Unregisters from the cloud only when a cloud id exists, but always from CUPS. The cloud id
    /// is cleared after both calls so the backends still see it; with fDeletePrinter false it is
    /// kept.
    /// </summary>
    public async Task UnregisterPrinter(Printer printer, bool fDeletePrinter, CancellationToken ct)
    {
        _log.Information("UnregisterPrinter");
        if (printer.FennovioCloudDeviceId != null) await _registerBackend.UnregisterPrinter(printer, ct);

        await _cupsBackend.UnregisterPrinter(printer);
        if (fDeletePrinter)
            printer.FennovioCloudDeviceId = null;
    }

    /// <summary>
    /// Forwards the printer and the Refresh flag to the CUPS backend unchanged.
    /// </summary>
    public async Task RegisterCupsPrinter(Printer printer, bool Refresh)
    {
        _log.Information("RegisterCupsPrinter");
        await _cupsBackend.RegisterCupsPrinter(printer, Refresh);
    }

    /// <summary>
    /// Completes synchronously: awaiting a completed task does not yield, so the shell command runs
    /// on the caller's thread before the task is returned.
    /// </summary>
    public async Task GenerateLpInfoCache()
    {
        _log.Information("GenerateLpInfoCache");

        await Task.CompletedTask;
        _fennovioShell.GenerateLpInfoCache();
    }


        /// <summary>
        /// Restores printers at boot under PrinterBackend.PrinterLock. C# does not allow await
        /// inside lock, so every async call is blocked on with GetAwaiter().GetResult() or Result.
        /// Steps run in order: lpinfo cache, token refresh or consistency check, CUPS registration,
        /// clearing error files, proxy start, save.
        /// </summary>
        public async Task StartPrinters(bool WithoutRefreshAfterBoot, CancellationToken ct=default)
    {
        lock (PrinterBackend.PrinterLock)
        {
            try
            {
                _log.Information("StartPrinters");
                var data = _printerBackend.LoadData();
                _log.Information("Get current printerlist from config");
                var printers = data?.Printers?.ToList();
                // Builds the lpinfo cache once if at least one printer uses the CUPS backend, then
                // stops looking. A null printer list throws here and is only logged by the outer
                // catch, so nothing is saved.
                foreach (var printer in printers)
                    if (printer.Address.Backend == BackendType.Cups)
                    {
                        _log.Information("get printer list [cached lpinfo]");
                        GenerateLpInfoCache().GetAwaiter().GetResult();
                        break;
                    }

                // With WithoutRefreshAfterBoot true, tokens are not refreshed; only the stored
                // files and error codes are checked.
                if (WithoutRefreshAfterBoot == false)
                    try
                    {
                        _log.Information("refresh printers token");
                        RefreshToken(printers, ct).GetAwaiter().GetResult();
                    }
                    catch (Exception ex)
                    {
                        _log.Error("[cups].Refresh Token error " + ex);
                    }
                else
                    CheckConsistency(printers, ct).GetAwaiter().GetResult();

                try
                {
                    _log.Information("register cups printer");
                    // Result wraps a failure in AggregateException, which is logged; printers then
                    // keeps the list from before this step.
                    printers = _cupsBackend.RegisterPrinter(printers).Result;
                }
                catch (Exception ex)
                {
                    _log.Error("[cups].RegisterPrinter General error " + ex);
                }

                // Error files from a previous proxy run are removed before the proxy starts, so
                // ReadProxyPrinterErrorForUi only sees new ones.
                foreach (var printer in printers) DeleteProxyErroFiles(printer);
                try
                {
                    _log.Information("start ipp proxy ");
                    _proxyBackend.RegisterPrinter(printers, _log).GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    _log.Error("[Proxy].RegisterPreinter:General error " + ex);
                }

                // Saves whichever list the last successful step produced, with the states set by
                // the refresh or the consistency check.
                SavePrinters(data, printers);

                _log.Information("get printer list[Startprinters] updated...ok");
            }
            catch (Exception ex)
            {
                _log.Error("FENNOVIO:REGISTER (Call StartPrinters )))Fail..." + ex);
            }
        }
    }

    /// <summary>
    /// Stores the cloud id as text in the file named by FennovioDeviceId, which LoadPrintersCloudId
    /// reads back. Its caller in this class runs it after both ids have been checked to be present.
    /// </summary>
    public async Task SavePrintersCloudId(Printer printer)
    {
        
        await Task.CompletedTask;
        _host.FileSystem.WriteAllText(FennovioCloudFile(printer), printer.FennovioCloudDeviceId.ToString());
    }

    /// <summary>
    /// Has side effects: Undefined printers are moved to FennovioRegistration, and, when
    /// RegisterPrintersWithErros is set, printers at or past PrinterRemoteDeleted are moved back to
    /// Undefined. The checks below rely on the numeric order of FennovioPrinterState, so reordering that
    /// enum changes which printers count.
    /// </summary>
    public bool ExistsPrintersforFennovioRegistration(List<Printer> printers, bool RegisterPrintersWithErros)
    {
        // The two flags differ only in which branch sets them; either one makes the result true.
        var refreshPrintersExist = false;
        var proxyPrintersExist = false;
        foreach (var printer in printers)
        {
            if (printer.FennovioState == FennovioPrinterState.Undefined)
            {
                refreshPrintersExist = true;
                printer.FennovioState = FennovioPrinterState.FennovioRegistration;
            }
            else
            {
                // A printer already in FennovioRegistration without a cloud id still counts, but
                // skips the checks below.
                if (printer.FennovioState == FennovioPrinterState.FennovioRegistration)
                {
                    if (printer.FennovioCloudDeviceId == null)
                    {
                        refreshPrintersExist = true;
                        continue;
                    }
                }

                // Example: a printer with a cloud id and ErrorToken counts through
                // proxyPrintersExist, while one with a cloud id in a state between ErrorToken and
                // PrinterRemoteDeleted does not count at all.
                if (printer.FennovioCloudDeviceId == null)
                {
                    proxyPrintersExist = true;
                }
                else if (printer.FennovioState <= FennovioPrinterState.ErrorToken) proxyPrintersExist = true;

                else if (printer.FennovioState >= FennovioPrinterState.PrinterRemoteDeleted)
                    if (RegisterPrintersWithErros)
                    {
                        // With the flag false, a printer at or past PrinterRemoteDeleted adds
                        // nothing and keeps its state.
                        refreshPrintersExist = true;
                        printer.FennovioState = FennovioPrinterState.Undefined;
                    }
            }
        }

        if (refreshPrintersExist)
            return true;
        if (proxyPrintersExist)
            return true;
        return false;
    }

    /// <summary>
    /// An inner HttpRequestException means the service could not be reached. Otherwise only a 400
    /// changes the state; other status codes leave FennovioState as it was.
    /// </summary>
    private void HandleException(Printer printer, FlurlHttpException exception)
    {
        // For an inner HttpRequestException the state becomes FennovioNotAccessible and no status
        // code is examined.
        if (exception.InnerException is HttpRequestException e)
        {
            _log.Information("Flur:Error refresh token " + e.InnerException);
            printer.FennovioState = FennovioPrinterState.FennovioNotAccessible;
            return;
        }

        HandleBadRequest(printer, exception);
        _log.Information("Flur:Error refresh token " + exception + " " + exception.StackTrace);
    }

    /// <summary>
    /// Example: a 400 response sets ErrorNoSubscription, which ExistsPrintersWithDeletedFennovioId
    /// counts on the next publish; a 500 changes nothing.
    /// </summary>
    private void HandleBadRequest(Printer printer, FlurlHttpException exception)
    {
        if (exception.Call.Response.StatusCode == 400)
        {
            _log.Information("Bad Reqeust -  assume printer deleted ..." + exception);
            printer.FennovioState = FennovioPrinterState.ErrorNoSubscription;
        }
    }

    /// <summary>
    /// Keyed by FennovioDeviceId, while the token and error paths use FennovioCloudDeviceId. The file maps
    /// the device id to its cloud id.
    /// </summary>
    private string FennovioCloudFile(Printer printer)
    {
        return $"/var/dalroto/fennovio/{printer.FennovioDeviceId}";
    }

    /// <summary>
    /// Overwrites FennovioCloudDeviceId only when the mapping file exists; otherwise the in-memory
    /// id is kept. The file content must parse as a GUID.
    /// </summary>
    private async Task LoadPrintersCloudId(Printer printer)
    {
        await Task.CompletedTask;
        if (
            _host.FileSystem.FileExists(FennovioCloudFile(printer)))
        {
            var txtAzureCloudId = _host.FileSystem.ReadAllText(
                FennovioCloudFile(printer));

            printer.FennovioCloudDeviceId = new Guid(txtAzureCloudId);
        }
    }

    /// <summary>
    /// Only the presence of a device id is checked.
    /// </summary>
    private bool FennovioReadyForRefresh(Printer printer)
    {
        if (printer.FennovioDeviceId == null)
            return false;
        return true;
    }

    /// <summary>
    /// Decides from the last write time of /tmp/fennovio/{cloud id}/token.txt whether the token is
    /// over an hour old. A missing folder is created and counts as needing a refresh, as does a
    /// missing file. Example: written 61 minutes ago gives 61 &gt; 60, true; 30 minutes gives
    /// false.
    /// </summary>
    public bool FennovioTokenFileNeedsRefresh(Printer printer)
    {
        var tokenDir = $"/tmp/fennovio/{printer.FennovioCloudDeviceId}/";
        var file = tokenDir + "token.txt";

        if (!Directory.Exists(tokenDir))
        {
            if (!Directory.Exists("/tmp/fennovio"))
                _host.FileSystem.CreateDirectoryIfNotExists("/tmp/fennovio");
            _host.FileSystem.CreateDirectoryIfNotExists(tokenDir);
            return true;
        }

        if (!_host.FileSystem.FileExists(file)) return true;

        var ts = new TimeSpan();
        // The age check reads the real file system through System.IO, not _host.FileSystem, as do
        // the Directory.Exists calls above.
        ts = DateTime.UtcNow - System.IO.File.GetLastWriteTimeUtc(file);
        if (ts.TotalMinutes > 60)
            return true;
        return false;
    }

    /// <summary>
    /// Same checks as the start of RefreshFennovioToken, in the same order: cloud id, certificate,
    /// registration result, device id. Each failure sets a state that tells the caller why before
    /// it throws.
    /// </summary>
    private async Task<bool> FennovioCheckTokenConsistency(Printer printer, CancellationToken ct)
    {
        // Loading may replace FennovioCloudDeviceId with the value stored under the FennovioDeviceId path.
        // new Guid throws FormatException if the stored text is not a GUID.
        await LoadPrintersCloudId(printer);
        if (printer.FennovioCloudDeviceId == null || printer.FennovioCloudDeviceId == Guid.Empty)
        {
            printer.FennovioState = FennovioPrinterState.Undefined;
            throw new ArgumentNullException("Can not refresh printers token if AzureCloudId is missing.");
        }

        var persistentPath = $"/var/dalroto/fennovio/{printer.FennovioCloudDeviceId}";

        // Both files are loaded before either is checked, so a missing certificate is reported
        // even when register.json is also missing.
        var success = await BaseModel.Load<RegistrationSuccess>(persistentPath + "/register.json", ct);
        var certInfo = await BaseModel.Load<CertificateInfo>(persistentPath + "/certificate.json", ct);
        if (certInfo == null)
        {
            printer.FennovioState = FennovioPrinterState.ProxyRegistration;
            throw new Exception("Certificate not found. Refresh token for " + printer.PrnName + " " +
                                printer.FennovioDeviceId);
        }

        if (success == null)
        {
            printer.FennovioState = FennovioPrinterState.FailScanTokenFile;
            throw new Exception("Registration result nor found.");
        }

        if (!FennovioReadyForRefresh(printer))
            throw new Exception("Not refreshable.");
        return true;
    }

    /// <summary>
    /// Returns the new device token, or null when token.txt is still fresh. Throttling is mapped to
    /// ErrorToken. Any other non-FENNOVIO failure inside the refresh becomes ProxyNotRefreshable, which
    /// ExistsPrintersWithDeletedFennovioId later counts as needing registration.
    /// </summary>
    private async Task<string?> RefreshFennovioToken(Printer printer, CancellationToken ct)
    {
        // Validation matches FennovioCheckTokenConsistency; these failures happen outside the try
        // below, so they keep the state set here instead of ProxyNotRefreshable.
        await LoadPrintersCloudId(printer);
        if (printer.FennovioCloudDeviceId == null || printer.FennovioCloudDeviceId == Guid.Empty)
        {
            printer.FennovioState = FennovioPrinterState.Undefined;
            throw new ArgumentNullException("Can not refresh printers token if AzureCloudId is missing.");
        }

        var persistentPath = $"/var/dalroto/fennovio/{printer.FennovioCloudDeviceId}";

        var success = await BaseModel.Load<RegistrationSuccess>(persistentPath + "/register.json", ct);
        var certInfo = await BaseModel.Load<CertificateInfo>(persistentPath + "/certificate.json", ct);
        if (certInfo == null)
        {
            printer.FennovioState = FennovioPrinterState.ProxyRegistration;
            throw new Exception("Certificate not found. Refresh token for " + printer.PrnName + " " +
                                printer.FennovioDeviceId);
        }

        if (success == null)
        {
            printer.FennovioState = FennovioPrinterState.FailScanTokenFile;
            throw new Exception("Registration result nor found.");
        }

        if (!FennovioReadyForRefresh(printer))
            throw new Exception("Not refreshable.");

        try
        {
            if (FennovioTokenFileNeedsRefresh(printer))
            {
                var deviceToken = await _tokenBackend.RefreshToken(clientId, certInfo, success);
                // Writing token.txt updates its last write time, which restarts the 60-minute
                // window in FennovioTokenFileNeedsRefresh.
                await SaveToken(printer, deviceToken);
                printer.FennovioState = FennovioPrinterState.DoRefreshToken;
                // The cloud-id mapping is written only after the token is saved; if saving the
                // token throws, neither the mapping nor DoRefreshToken is written.
                await SavePrintersCloudId(printer);
                _log.Information("[manager] Refreshing Token for " + printer.PrnName + " " +
                    printer.FennovioCloudDeviceId + " done.");
                return deviceToken;
            }

            _log.Information("[manager] Refreshing Token for " + printer.PrnName + " " +
                printer.FennovioCloudDeviceId + " skipped.");
            return null;
        }
        catch (FennovioException ex)
        {
            if (ex.ErrorCode == FennovioErrorCode.Throttling)
                printer.FennovioState = FennovioPrinterState.ErrorToken;
            // Only throttling changes the state here; other service errors keep the state they
            // had, and RefreshToken sorts them by error code.
            throw ex;
        }
        catch (Exception ex)
        {
            printer.FennovioState = FennovioPrinterState.ProxyNotRefreshable;
            _log.Information("FENNOVIO:RefreshToken(TASK) " + ex);
            throw ex;
        }
    }

    /// <summary>
    /// Replaces token.txt for the printer's cloud id, creating the folder first; deleting before
    /// writing makes the write start from no file.
    /// </summary>
    private async Task SaveToken(Printer printer, string deviceToken)
    {
        await Task.CompletedTask;
        var tokenDir = $"/tmp/fennovio/{printer.FennovioCloudDeviceId}/";
        var file = tokenDir + "token.txt";
        if (!Directory.Exists(tokenDir)) Directory.CreateDirectory(tokenDir);
        _host.FileSystem.DeleteIfExists(file);
        _host.FileSystem.WriteAllText(file, deviceToken);
    }

    /// <summary>
    /// Returns true if any printer has a refresh failure or missing subscription, lacks token.txt,
    /// or shows no subscription in its /var error file. Printers with a deletion flag or that /var
    /// error are unregistered from cloud and CUPS and reset to Undefined.
    /// </summary>
    public async Task<bool> ExistsPrintersWithDeletedFennovioId(List<Printer> printers, CancellationToken ct)
    {
        var fPrinterDeleted = false;
        await Task.CompletedTask;
        foreach (var p in printers)
        {
            switch (p.FennovioState)
            {
                case FennovioPrinterState.ProxyNotRefreshable:
                    fPrinterDeleted = true;
                    break;
                case FennovioPrinterState.ErrorNoSubscription:
                    fPrinterDeleted = true;
                    break;
            }

            // A missing token file always counts; only with deleted.txt present is the printer
            // also unregistered and reset. Removing the flag first means a later pass does not
            // unregister it again.
            if (!_host.FileSystem.FileExists($"/tmp/fennovio/{p.FennovioCloudDeviceId}/token.txt"))
            {
                if (_host.FileSystem.FileExists($"/tmp/fennovio/{p.FennovioCloudDeviceId}/deleted.txt"))
                {
                    _log.Error("No token - and deleted flag " + p.PrnName + " " + p.FennovioCloudDeviceId);
                    _host.FileSystem.DeleteIfExists($"/tmp/fennovio/{p.FennovioCloudDeviceId}/deleted.txt");
                    await UnregisterPrinter(p, true, ct);
                    p.FennovioDeviceId = null;
                    p.FennovioState = FennovioPrinterState.Undefined;
                    fPrinterDeleted = true;
                }
                else
                {
                    fPrinterDeleted = true;
                }
            }

            // After an unregister above, the cloud id is null, so this path has an empty segment,
            // /var/dalroto/fennovio//printererror.txt.
            if (FennovioPrinterErrors.ReadProxyErrorIfExists($"/var/dalroto/fennovio/{p.FennovioCloudDeviceId}/printererror.txt")
                == FennovioPrinterState.ErrorNoSubscription)
            {
                _log.Error("Printer Has no subscritpion " + p.PrnName + " " + p.FennovioCloudDeviceId);
                _host.FileSystem.DeleteIfExists($"/tmp/fennovio/{p.FennovioCloudDeviceId}/deleted.txt");
                await UnregisterPrinter(p, true, ct);
                p.FennovioDeviceId = null;
                p.FennovioState = FennovioPrinterState.Undefined;
                fPrinterDeleted = true;
            }
        }

        return fPrinterDeleted;
    }

    /// <summary>
    /// Replaces the config's list with the given one before persisting, so the caller decides which
    /// printers are stored.
    /// </summary>
    private void SavePrinters(PrinterConfig? config, List<Printer> printers)
    {
        if (config == null)
        {
            _log.Error("Can not save printers if the printer config is null.");
            return;
        }

        config.Printers = printers;
        _printerBackend.SaveData(config);
    }
}
