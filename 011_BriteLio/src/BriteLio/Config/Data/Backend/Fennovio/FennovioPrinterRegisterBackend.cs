/*
 * Registers printers with the Fennovio cloud and keeps each printer's registration state as files
 * under /var/dalroto/fennovio and /tmp/fennovio. RegisterPrinter first checks for a finished
 * registration stored under the cloud id. If none is usable, it loads or creates a certificate,
 * sends or reuses a register request, and polls until the cloud returns the approved result. It
 * then writes the files that the next call's check reads. RegisterPrinters runs this for many
 * printers at once, and UnregisterPrinter stops the printer's proxy and removes its cloud-side
 * files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;
using Newtonsoft.Json;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Config.Hosting;
using BriteLio.Fennovio.Lib.Calls;
using BriteLio.Fennovio.Lib.Exceptions;
using BriteLio.Fennovio.Lib.Model;
using BriteLio.Fennovio.Lib.Utils;
using BriteLio.Transport.Models.Printing;

namespace BriteLio.Config.Data.Backend.Fennovio;

/// <summary>
/// Keeps per-printer registration state on disk. Files named by FennovioDeviceId hold the certificate
/// (.crt), the register response (.reg) and the cloud id. A directory named by FennovioCloudDeviceId
/// holds the approved result.
/// </summary>
public class FennovioPrinterRegisterBackend : IFennovioPrinterRegisterBackend
{
    private readonly ILogHandler _log;
    private readonly IFennovioShellInteractor _fennovioShell;
    private readonly IHost _host;

    public FennovioPrinterRegisterBackend(IHost host, IFennovioShellInteractor fennovioShellInteractor, ILogService logService)
    {
        this._host = host;
        _log = logService.GetHandler<FennovioPrinterRegisterBackend>(this);
        _fennovioShell = fennovioShellInteractor;
    }

    /// <summary>
    /// Returns the same Printer instance with its ids and FennovioState updated. Errors inside the
    /// registration steps are logged and reported through FennovioState instead of being thrown.
    /// </summary>
    public async Task<Printer> RegisterPrinter(Printer printer, string usertoken, string clientId,
        CancellationToken ct)
    {
        // The path is built before the null check, so it is only used when FennovioCloudDeviceId
        // is set.
        var path = $"/var/dalroto/fennovio/{printer.FennovioCloudDeviceId}/";
        // The shortcut needs both a cloud id and an active proxy, and both saved files must load.
        // Any other case falls through to the state check and the registration steps.
        if (printer.FennovioCloudDeviceId != null && printer.ProxyState == FennovioProxyState.Active)
        {
            try
            {
                ct.ThrowIfCancellationRequested();
                var reg = await BaseModel.Load<RegistrationSuccess>(path + "register.json", ct);
                var cert = await BaseModel.Load<CertificateInfo>(path + "certificate.json", ct);
                if (cert == null)
                {
                    throw new Exception($"Certificate not found.(Register Printer){printer} {printer.PrnName}");
                }

                if (reg == null)
                {
                    throw new Exception($"Registration result nor found.{printer} {printer.PrnName}");
                }


                _log.Information($"Printer Has FENNOVIO id ...{printer.PrnName} {printer.FennovioCloudDeviceId}");
                _host.FileSystem.DeleteIfExists($"/var/dalroto/fennovio/{printer.FennovioCloudDeviceId}/printererror.txt");
                _host.FileSystem.DeleteIfExists($"/tmp/fennovio/{printer.FennovioCloudDeviceId}/printererror.txt");

                // Everything present. No need to register
                return printer;
            }
            catch (Exception e)
            {
                _log.Error($"Start re-registration {e.Message} {printer.PrnName} {printer.FennovioCloudDeviceId}");
                _host.FileSystem.DeleteIfExists($"/var/dalroto/fennovio/{printer.FennovioCloudDeviceId}/printererror.txt");
                _host.FileSystem.DeleteIfExists($"/tmp/fennovio/{printer.FennovioCloudDeviceId}/printererror.txt");
                // Setting this state keeps the Registered check below from returning early, so a
                // printer with missing files is registered again.
                printer.FennovioState = FennovioPrinterState.Register_Error_Partial_Save;
            }
        }

        // Only reached when the shortcut above did not return. A printer already marked Registered
        // is returned without touching the cloud.
        if (printer.FennovioState == FennovioPrinterState.Registered)
        {
            return printer;
        }

        // The device id names the .crt, .reg and cloud-id files, so it is created once and kept on
        // the printer for later calls to reuse.
        if (printer.FennovioDeviceId == null || printer.FennovioDeviceId == Guid.Empty)
        {
            var newGuid = Guid.NewGuid();
            _log.Debug($"Start registration for {printer.PrnName} and >>{printer.FennovioDeviceId}<<TPGUID:  " + newGuid);
            printer.FennovioDeviceId = newGuid;
        }

        try
        {
            var generator = new CertificateGenerator();

            // Reusing the saved certificate keeps the same key for the device id across retries. A
            // new one is generated and saved only when no file exists.
            var cert = await BaseModel.Load<CertificateInfo>($"/var/dalroto/fennovio/{printer.FennovioDeviceId}.crt", ct);

            if (cert == null)
            {
                cert = await generator.Generate(CertIdentifier);
                await cert.Save($"/var/dalroto/fennovio/{printer.FennovioDeviceId}.crt", ct);
            }

            var reg = new FennovioPrinter
            {
                DeviceId = printer.FennovioDeviceId.Value,
                Name = $"{_host.GetHostname()} {printer.PrnName} (waiting for config)",
                Manufacturer = printer.Manufacturer ?? "manuel created",
                Model = printer.Model ?? "manuel created",
                DeviceType = "printer",
                CertificateRequest = cert,
            };
            var registerCall = new RegisterCall();
            RegistrationResponse? response = null;
            try
            {
                var existingRegistration =
                    await BaseModel.Load<RegistrationResponse>($"/var/dalroto/fennovio/{printer.FennovioDeviceId}.reg", ct);
                response = existingRegistration;
                // A saved response without an Id counts as missing, so the register request is
                // sent again and its result overwrites the .reg file.
                if (response == null || response.Id == null)
                {
                    response = await registerCall.RegisterPrinter(reg, usertoken);
                    await response.Save($"/var/dalroto/fennovio/{printer.FennovioDeviceId}.reg", ct);
                }
            }
            catch (Exception e)
            {
                _log.Error("[Register Call ]" + e.ToString());
            }

            try
            {
                var success = await registerCall.PollRegisterStatus(response, usertoken);

                printer.FennovioCloudDeviceId = success.CloudDeviceId;
                var serverPath = $"/var/dalroto/fennovio/{success.CloudDeviceId}/";
                var serverPathTmp = $"/tmp/fennovio/{success.CloudDeviceId}/";

                _host.FileSystem.CreateDirectoryForFile(serverPath);
                _host.FileSystem.CreateDirectoryForFile(serverPathTmp);

                // These two files under the cloud id are the ones the shortcut at the top loads on
                // the next call.
                _host.FileSystem.WriteAllText(serverPath + "certificate.json", JsonConvert.SerializeObject(cert));
                _host.FileSystem.WriteAllText(serverPath + "register.json", JsonConvert.SerializeObject(success));
                // A file named by the device id stores the cloud id, linking the two ids on disk.
                _host.FileSystem.WriteAllText($"/var/dalroto/fennovio/{printer.FennovioDeviceId}",
                    printer.FennovioCloudDeviceId.ToString());
            }
            catch (Exception e)
            {
                _log.Error("Register Call " + e.ToString());
                printer.FennovioState = FennovioPrinterState.Register_Error_Retry;
                return printer;
            }

            printer.FennovioState = FennovioPrinterState.Registered;
            return printer;
        }
        catch (FlurlHttpException ex)
        {
            var content = await ex.GetResponseStringAsync();
            printer.FennovioState = FennovioPrinterState.Register_Error_Retry;
            _log.Error(content);
        }
        catch (FennovioException me)
        {
            _log.Error($"RefreshFennovioToken {me.ErrorCode}");
            // Retryable codes leave FennovioState unchanged.
            if (me.ErrorCode == FennovioErrorCode.NonRetryable)
            {
                printer.FennovioState = FennovioPrinterState.Register_Error_Major;
            }
        }
        catch (Exception e)
        {
            printer.FennovioState = FennovioPrinterState.Register_localerror;
            _log.Error(e.Message);
        }

        return printer;
    }

    public async Task<List<Printer>> RegisterPrinters(List<Printer> printers, string usertoken, string clientId,
        CancellationToken ct)
    {
        // All printers are registered at the same time with the shared token and cancellation
        // token. Select keeps the input order.
        var tasks = printers.Select(async printer => await RegisterPrinter(printer, usertoken, clientId, ct))
            .ToList();

        await Task.WhenAll(tasks);

        // After WhenAll every task has finished, so Result does not block. Each entry is the same
        // Printer instance that was passed in.
        return tasks.Select(t => t.Result).ToList();
    }

    public async Task UnregisterPrinter(Printer p, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();

        // FENNOVIO
        _log.Information($"Printer Has FENNOVIO {p.PrnName} {p.FennovioCloudDeviceId} is unregisterd");
        // The proxy is stopped before its files are removed. The .crt and .reg files stay, so
        // registering again with the same FennovioDeviceId reuses them.
        _fennovioShell.StopIppProxy(p);
        // Removing the cloud-id directory deletes certificate.json and register.json, so a later
        // RegisterPrinter cannot take the shortcut and registers again.
        _host.FileSystem.DeleteIfExists($"/var/dalroto/fennovio/{p.FennovioCloudDeviceId}/");
        // This is the file that maps the device id to the cloud id.
        _host.FileSystem.DeleteIfExists($"/var/dalroto/fennovio/{p.FennovioDeviceId}");

        await Task.CompletedTask;
    }

    /// <summary>
    /// Subject fields for certificates created by CertificateGenerator in RegisterPrinter, used
    /// only when no .crt file exists for the device.
    /// </summary>
    private static readonly Dictionary<DerObjectIdentifier, string> CertIdentifier = new()
    {
        {X509Name.CN, "DalroTo"},
        {X509Name.O, "DalroTo GmbH"},
        {X509Name.L, "Berlin"},
        {X509Name.ST, "Berlin"},
        {X509Name.C, "Germany"},
    };
}
