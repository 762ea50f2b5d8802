/*
 * Renders the print client's configuration from one ServiceConfig into a TextWriter. Missing
 * sub-configs are replaced by default objects, so each section is still written with whatever
 * values exist. Each value goes through Line as "key = value", which leaves out null or blank
 * values. The ezeep section depends on the theme passed to Write. Printers without a PrnUIdx
 * produce no section.
 */
using System.IO;
using System.Linq;
using BriteLio.Common;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.Printing;
using BriteLio.Transport.Models.Service;

namespace BriteLio.Config.File.Writer
{
    /// <summary>
    /// Renders thnuclnt.conf, the print client's configuration: one [general] section with the
    /// default settings and the print certificates, one [connection_service] section, an [ezeep]
    /// section under the ezeep theme and one [printer N] section per printer, keyed by PrnUIdx.
    /// </summary>
    public class ThnuConfig
    {
        /// <summary>
        /// Written as the revision in [general], so each rendering can carry the number it was
        /// given.
        /// </summary>
        private readonly ulong _counter;
        private readonly ISettings _settings;

        public ThnuConfig(ServiceConfig serviceConfig, ulong counter, string clientPrintCertificatePath,
            string rootPrintCertificatePath, ISettings settings)
        {
            ServiceConfig = serviceConfig;
            _counter = counter;
            ClientPrintCertificatePath = clientPrintCertificatePath;
            RootPrintCertificatePath = rootPrintCertificatePath;
            _settings = settings;
        }

        public ServiceConfig ServiceConfig { get; }
        public string RootPrintCertificatePath { get; }
        public string ClientPrintCertificatePath { get; }

        /// <summary>
        /// Sections are separated by blank lines and always appear in the order general,
        /// connection_service, ezeep, printers.
        /// </summary>
        public void Write(TextWriter writer, Theme theme)
        {
            // Default objects stand in for absent parts, so the writer never dereferences a
            // missing Def or Con. SslConfig has no default; a null value simply drops both
            // certificate lines.
            var thp = ServiceConfig.DalroToConfig ?? new DalroToConfig();
            var def = thp.Def ?? new DalroToDefConfig();
            var con = thp.Con ?? new DalroToConConfig();
            var ssl = ServiceConfig.SslConfig;
            var printers = ServiceConfig.PrinterConfig?.Printers ?? Enumerable.Empty<Printer>();

            writer.WriteLine("# Written by the configuration service; changes are overwritten.");
            writer.WriteLine("[general]");
            Line(writer, "revision", _counter);
            Line(writer, "loglevel", thp.LogLevel);
            Line(writer, "port", def.Port);
            // When bandwidth control is disabled, 0 is passed. Because "0" is not blank,
            // "bandwidth = 0" is still written.
            Line(writer, "bandwidth", def.EnableBandwidthControl ? def.BandwidthControl : 0);
            Line(writer, "write_timeout", def.WriteTimeout);
            // A disabled adjustment passes null, so the key is omitted rather than written empty.
            Line(writer, "adjust_username", def.AdjustUsernameEnabled ? def.AdjustUsername : null);
            // A certificate path is written only when its matching Use flag is true. False or null
            // leaves the key out.
            Line(writer, "root_certificate", ssl?.UseRootPrintCertificate == true ? RootPrintCertificatePath : null);
            Line(writer, "client_certificate", ssl?.UseClientPrintCertificate == true ? ClientPrintCertificatePath : null);
            Line(writer, "default_printer", ServiceConfig.PrinterConfig?.DefaultPrinter);

            writer.WriteLine();
            writer.WriteLine("[connection_service]");
            // Always written, as yes or no, unlike the optional keys.
            Line(writer, "enabled", con.IsActive ? "yes" : "no");
            Line(writer, "address", con.Address);
            Line(writer, "port", con.Port);
            Line(writer, "client_id", con.ClientId);
            Line(writer, "auth_key", con.AuthKey);
            Line(writer, "connect_interval", con.ConnectInterval);
            Line(writer, "prefork", con.CsPreFork);

            // The ezeep section is written only for the Ezeep theme. Backend and token file come
            // from settings; the ids come from EzeepConfig, and any null ones are dropped.
            if (theme == Theme.Ezeep)
            {
                writer.WriteLine();
                writer.WriteLine("[ezeep]");
                Line(writer, "backend", _settings.ThnuClntBackend);
                Line(writer, "token_file", _settings.ThnuClntTokenFile);
                Line(writer, "tpuid", ServiceConfig.EzeepConfig?.Tpuid);
                Line(writer, "printing_server", ServiceConfig.EzeepConfig?.PrintingServer);
            }

            // Null printers and printers without a PrnUIdx are skipped. The index becomes the
            // section name, so two printers with the same index would produce two sections with
            // the same header.
            foreach (var printer in printers.Where(p => p?.PrnUIdx != null))
            {
                // A missing address falls back to a default one, so Backend still prints its
                // lowercased enum name; for example, Usb gives "backend = usb".
                var address = printer.Address ?? new PrinterAddress();
                writer.WriteLine();
                writer.WriteLine($"[printer {printer.PrnUIdx}]");
                Line(writer, "name", printer.PrnName);
                Line(writer, "driver", printer.DrvName);
                Line(writer, "backend", address.Backend.ToString().ToLowerInvariant());
                Line(writer, "host", address.Computer);
                Line(writer, "tcp_port", address.TcpPort);
                Line(writer, "usb_port", address.UsbPort);
                Line(writer, "usb_serial", address.UsbSerial);
                Line(writer, "queue", address.Queue);
            }
        }

        /// <summary>
        /// Blank values are left out, so the print client keeps its own default for them.
        /// </summary>
        private static void Line(TextWriter writer, string key, object value)
        {
            // Any value is turned into text through ToString. Numbers such as 0 are kept, and only
            // null, empty or whitespace text is left out.
            var text = value?.ToString();
            if (!string.IsNullOrWhiteSpace(text))
                writer.WriteLine($"{key} = {text}");
        }
    }
}
