/*
 * Builds the web host from the service's own folder, moves every absolute string setting inside
 * the device root, checks the settings and fills the container before the host is built. Order
 * matters: paths are rewritten before the settings object is registered and captured by the
 * certificate factories. Services are resolved only after Build. The background work starts before
 * Run, which serves requests and blocks until shutdown.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using BriteLio.Common.Certificates;
using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Common.Tasks;
using BriteLio.Config.Controllers;
using BriteLio.Config.Data.Backend.Authentication;
using BriteLio.Config.Data.Backend.Certificate;
using BriteLio.Config.Data.Backend.DalroTo;
using BriteLio.Config.Data.Backend.ezeep;
using BriteLio.Config.Data.Backend.ezeepGateway;
using BriteLio.Config.Data.Backend.FindPrinter;
using BriteLio.Config.Data.Backend.Logs;
using BriteLio.Config.Data.Backend.Maintenance;
using BriteLio.Config.Data.Backend.Monitoring;
using BriteLio.Config.Data.Backend.Network;
using BriteLio.Config.Data.Backend.PersonalPrinting;
using BriteLio.Config.Data.Backend.PersonalPrinting.Service;
using BriteLio.Config.Data.Backend.Proxy;
using BriteLio.Config.Data.Backend.Service;
using BriteLio.Config.Data.Backend.SNMP;
using BriteLio.Config.Data.Backend.Strato;
using BriteLio.Config.Data.Backend.Time;
using BriteLio.Config.Data.Backend.Token;
using BriteLio.Config.Data.Manager;
using BriteLio.Config.Data.Manager.AutoAddPrinter;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Config.File.Editor;
using BriteLio.Config.Hosting;
using BriteLio.Config.Properties;
using BriteLio.Config.Websocket;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace BriteLio.Config
{
    /// <summary>
    /// Starts the configuration service: the settings from appsettings.json ("Settings", with every
    /// absolute path taken inside "DeviceRoot", a folder relative to the service's own), the device
    /// stand-ins (MockShell, DeviceRootFileSystem),
    /// the classes registered below, the background work, and the controllers at
    /// api/v1/{controller}/{action} on the address given with --urls.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Pointing the content root at the assembly's folder makes appsettings.json load from
            // there, whatever the working directory is.
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            // A relative DeviceRoot is resolved against the service's folder and an absolute one
            // is kept, so with the folder /opt/svc/ and DeviceRoot "device" this gives
            // /opt/svc/device. If the key is absent, GetFullPath gets null and throws, and the
            // service does not start.
            var deviceRoot = Path.GetFullPath(builder.Configuration["DeviceRoot"], AppContext.BaseDirectory);
            var settings = builder.Configuration.GetSection("Settings").Get<Settings>();
            // Only string properties whose value starts with "/" are prefixed, so /etc/ntp.conf
            // becomes /opt/svc/device/etc/ntp.conf, while relative paths, empty values and null
            // stay as they are. DeviceRootFileSystem.Map later leaves paths that already start
            // with the root and a slash untouched, so these are not prefixed twice.
            foreach (var p in typeof(Settings).GetProperties().Where(p => p.PropertyType == typeof(string)))
                if (p.GetValue(settings) is string path && path.StartsWith("/"))
                    p.SetValue(settings, deviceRoot + path);

            // One logger instance serves the settings check, the container and the background
            // work, so it has to exist before the container does.
            var log = new SerilogService();
            // The check sees the already rewritten paths and runs before anything is registered.
            settings.VerifyMembers(log);
            Register(builder.Services, settings, deviceRoot, log);
            // Every controller action passes through ErrorReplyFilter, and request and reply
            // bodies use Newtonsoft.Json instead of System.Text.Json.
            builder.Services.AddControllers(o => o.Filters.Add<ErrorReplyFilter>()).AddNewtonsoftJson();

            // After Build the service collection can no longer change, and services can be
            // resolved from here on.
            var app = builder.Build();
            // Conventional routing: api/v1/Time/Get would reach the Get action of a class named
            // TimeController.
            app.MapControllerRoute("api", "api/v1/{controller}/{action}");
            // Runs before app.Run, so the auto-add loop and any cache refresh start before the
            // first request is served; the handler tags the messages as Program's.
            StartBackgroundWork(app.Services, log.GetHandler(typeof(Program)));
            // Blocks until the host shuts down.
            app.Run();
        }

        /// <summary>
        /// Every registration is a singleton, so each type is built once, on its first resolution,
        /// and shared by everything that depends on it. The factory lambdas capture settings and
        /// deviceRoot, so they see the rewritten paths.
        /// </summary>
        private static void Register(IServiceCollection services, Settings settings, string deviceRoot, ILogService log)
        {
            // Hosting: the device is a stand-in, MockShell for its commands and DeviceRootFileSystem
            // for its files.
            services.AddSingleton<ISettings>(settings);
            services.AddSingleton<ILogService>(log);
            services.AddSingleton<RealShell>();
            services.AddSingleton<IShell, MockShell>();
            services.AddSingleton<IFileSystem>(sp => new DeviceRootFileSystem(new FileSystem(sp.GetRequiredService<IShell>()), deviceRoot));
            services.AddSingleton<Hosting.IHost, Hosting.Host>();
            services.AddSingleton<IFennovioShellInteractor, FennovioShell>();
            services.AddSingleton<ITaskManager, SimpleTaskManager>();
            // Open generic registration: a request for IFactory of any T is served by Factory of
            // that T, with one singleton per T.
            services.AddSingleton(typeof(IFactory<>), typeof(Factory<>));

            // Certificates
            services.AddSingleton<ICertificateConverter, OpenSslCertConverter>();
            services.AddSingleton<ICertificateComparer, CertComparer>();
            // The folder comes from the rewritten settings, and the store reaches it through the
            // mapped file system, which leaves a path already inside the root unchanged.
            services.AddSingleton<ICertificateStore>(sp => new CertificateFlatDirStore(settings.HubCertificateFolderPath, sp.GetRequiredService<IFileSystem>(), sp.GetRequiredService<ICertificateConverter>()));
            // The loader works in PEM, stages files in the temp folder from settings, and depends
            // on the store registered above, so resolving it also builds the store.
            services.AddSingleton<ICertificateLoader>(sp => new CertificateLoader(CertificateFormat.Pem, settings.HubCertTempFolderPath, sp.GetRequiredService<IFileSystem>(),
                sp.GetRequiredService<ICertificateConverter>(), sp.GetRequiredService<ICertificateStore>(), sp.GetRequiredService<ICertificateComparer>(), log));

            // Backends, editors and writers
            services.AddSingleton<IInternMaintenanceDataBackend, MaintenanceDataBackend>();
            services.AddSingleton<IFirmwareVersionsInfoParser, FirmwareVersionsInfoParser>();
            // StartBackgroundWork resolves this to check and refresh its cache at startup.
            services.AddSingleton<IFirmwareVersionsInfo, FirmwareVersionsInfo>();
            services.AddSingleton<IInternTimeDataBackend, InternTimeDataBackend>();
            services.AddSingleton<IExternTimeDataBackend, ExternTimeDataBackend>();
            services.AddSingleton<IInternSecurityDataBackend, SecurityDataBackend>();
            services.AddSingleton<IInternLogConfigDataBackend, LogConfigDataBackend>();
            services.AddSingleton<IExternSyslogBackend, ExternSyslogBackend>();
            services.AddSingleton<IExternalPromtailBackend, ExternalPromtailBackend>();
            services.AddSingleton<IExternLogLinesBackend, ExternLogLinesDataBackend>();
            services.AddSingleton<IInternalNetworkDataBackend, InternalNetworkDataBackend>();
            services.AddSingleton<IExternalHostnameDataBackend, ExternalHostnameDataBackend>();
            services.AddSingleton<IExternalInterfacesDataBackend, ExternalInterfacesDataBackend>();
            services.AddSingleton<IDebianResolveEditor, DebianResolveEditor>();
            services.AddSingleton<IExternResolveDataBackend, ExternResolveDataBackend>();
            services.AddSingleton<IexternalNetworkDataBackend, ExternalNetworkDataBackend>();
            services.AddSingleton<IWlan, Wlan>();
            services.AddSingleton<IInternalWlanBackend, InternalWlanBackend>();
            services.AddSingleton<IExternalWlanBackend, ExternalWlanBackend>();
            services.AddSingleton<IInternalPrinterBackend, PrinterBackend>();
            services.AddSingleton<IInternDalroToBackend, DalroToBackend>();
            services.AddSingleton<IInternSslConfigBackend, InternSslConfigBackend>();
            services.AddSingleton<IExternCertificateBackend, ExternCertificateBackend>();
            services.AddSingleton<IExternThnuclntBackend, ExternThnuclntBackend>();
            services.AddSingleton<IExternNginxBackend, ExternNginxBackend>();
            services.AddSingleton<ICertificatesBackupBackend, CertificatesBackupBackend>();
            services.AddSingleton<IInternalSnmpAgentBackend, InternalSnmpAgentBackend>();
            services.AddSingleton<IExternalSnmpAgentBackend, ExternalSnmpAgentBackend>();
            services.AddSingleton<IInternalSnmpManagerBackend, InternalSnmpManagerBackend>();
            services.AddSingleton<IExternalSnmpMonitoringBackend, ExternalSnmpMonitoringBackend>();
            services.AddSingleton<IInternFindPrinterBackend, InternalFindPrinterBackend>();
            services.AddSingleton<IPrinterCache, Printercache>();
            services.AddSingleton<IFindExternalPrinter, DiscoverExternalPrinter>();
            services.AddSingleton<IExternalEzeepBackend, ExternalEzeepBackend>();
            services.AddSingleton<INetworkEzeepBackend, EzeepNetworkBackend>();
            services.AddSingleton<IEzeepGatewayBackend, EzeepGatewayBackend>();
            services.AddSingleton<ITPHubPPSvcDefaultsEditor, MibeZaPPSvcDefaultsEditor>();
            services.AddSingleton<IExternPPConfigBackend, ExternFollowMeConfigDataBackend>();
            services.AddSingleton<IExternPPServiceBackend, ExternRenbeZoBackend>();
            services.AddSingleton<IExternPPRestartBackend, ExternTphubppRestartBackend>();
            services.AddSingleton<IExternPPServerBackend, ExternPPServerBackend>();
            services.AddSingleton<IInternalPersonalPrintingBackend, InternalPersonalPrintingBackend>();
            services.AddSingleton<IInternalProxyDataBackend, InternalProxyDataBackend>();
            services.AddSingleton<IExternalProxyDataBackend, ExternalProxyDataBackend>();
            services.AddSingleton<IInternStratoBackend, InternStratoBackend>();
            services.AddSingleton<IExternStratoBackend, ExternStratoBackend>();
            services.AddSingleton<IStratodeskSocket, StratoSocket>();

            // Managers
            services.AddSingleton<IMaintenanceDataManager, MaintenanceDataManager>();
            services.AddSingleton<ITimeDataManager, TimeDataManager>();
            services.AddSingleton<ISecurityDataManager, SecurityDataManager>();
            services.AddSingleton<ILogManager, LogsManager>();
            services.AddSingleton<INetworkDataManager, NetworkDataManager>();
            services.AddSingleton<IWlanManager, WlanManager>();
            services.AddSingleton<IEzeepManager, EzeepManager>();
            services.AddSingleton<IServiceDataManager, ServiceDataManager>();
            services.AddSingleton<ISnmpAgentManager, SnmpAgentManager>();
            services.AddSingleton<ISnmpManagerManager, SnmpManager>();
            services.AddSingleton<IUsbPrinterManager, UsbPrinterManager>();
            services.AddSingleton<IFindPrinterManager, FindPrinterManager>();
            // Registered as its concrete class only, so consumers must depend on
            // SnmpMonitoringManager itself rather than an interface.
            services.AddSingleton<SnmpMonitoringManager>();
            services.AddSingleton<IFirmwareUpdateManager, FirmwareUpdateManager>();
            services.AddSingleton<IPersonalPrintingManager, PersonalPrintingDataManager>();
            services.AddSingleton<IPersonalPrintingMappingManager, PersonalPrintingMappingManager>();
            services.AddSingleton<IProxyDataManager, ProxyDataManager>();
            services.AddSingleton<IStratoSettingsManager, StratoSettingsManager>();
            // Resolved and started in StartBackgroundWork, so it is built at startup rather than
            // on first use.
            services.AddSingleton<IAutoAddService, AutoAddService>();
            services.AddSingleton<IUsbPortMigration, UsbPortMigration>();
            services.AddSingleton<IBackupDataManager, BackupDataManager>();
        }

        /// <summary>
        /// The auto-add loop, and a refresh of the firmware-versions cache when it is stale. The
        /// Stratodesk websocket is opened by StratoSettingsManager.StartWebsocket with the key its
        /// caller hands in, not here.
        /// </summary>
        private static void StartBackgroundWork(IServiceProvider services, ILogHandler log)
        {
            // Resolving the service here builds it and every singleton it depends on, and Start is
            // called once per process.
            services.GetRequiredService<IAutoAddService>().Start();
            var firmwareVersions = services.GetRequiredService<IFirmwareVersionsInfo>();
            // The refresh is not awaited, so startup goes on at once. The continuation runs only
            // if the task faults, and GetBaseException unwraps the AggregateException to log the
            // innermost message. A successful or cancelled refresh logs nothing, and
            // CancellationToken.None means shutdown does not stop it.
            if (firmwareVersions.IsCacheStale())
                firmwareVersions.RefreshCacheAsync(firmwareVersions.CreateHttpClientWithProxy(), CancellationToken.None)
                    .ContinueWith(t => log.Warning($"Firmware versions cache not refreshed: {t.Exception?.GetBaseException().Message}"), TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
