/*
 * Builds the NetworkManager keyfile for one wired interface. The caller sets IpV4 and eapConfig
 * before writing. WriteIntern emits the [connection] and [ethernet] sections, then an optional
 * [802-1x] section, then [ipv4] and [ipv6], in that fixed order. The 802.1X section takes only
 * certificate paths from settings, never certificate contents. The IPv4 prefix length is derived
 * from the dotted netmask by PrefixLength.
 */
using System.IO;
using System.Linq;
using System.Net;
using BriteLio.Common.Logging;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.EAP;
using BriteLio.Transport.Models.Network;

namespace BriteLio.Config.File.Writer
{
    /// <summary>
    /// Renders the NetworkManager keyfile of the wired interface: IPv4 by DHCP or explicit
    /// address, IPv6 automatic, and an [802-1x] section with the deployed certificate files when
    /// 802.1X is on.
    /// </summary>
    public class NetworkManagerConfig : FileWriterBase
    {
        /// <summary>
        /// Used as both the connection id and interface-name, so the profile is bound to this one
        /// interface.
        /// </summary>
        private readonly string _interface;
        private readonly ILogHandler _log;
        /// <summary>
        /// Supplies the paths of the deployed CA certificate, client certificate and key files.
        /// </summary>
        private readonly ISettings _settings;

        public NetworkManagerConfig(string networkInterface, ILogHandler log, ISettings settings)
        {
            _interface = networkInterface;
            _log = log;
            _settings = settings;
        }

        public ConfigIpV4 IpV4 { get; set; }
        public ConfigIpV6 IpV6 { get; set; }
        /// <summary>
        /// Only an active configuration produces a section; null or inactive writes no 802.1X
        /// block.
        /// </summary>
        public EapConfig eapConfig { get; set; }

        protected override void WriteIntern(TextWriter writer)
        {
            writer.WriteLine("[connection]");
            writer.WriteLine($"id={_interface}");
            writer.WriteLine("type=ethernet");
            writer.WriteLine($"interface-name={_interface}");
            writer.WriteLine();
            writer.WriteLine("[ethernet]");
            writer.WriteLine();

            // The 802.1X block sits between [ethernet] and [ipv4] and is followed by its own blank
            // line.
            if (eapConfig?.IsActive == true)
            {
                WriteEap(writer, eapConfig);
                writer.WriteLine();
            }

            writer.WriteLine("[ipv4]");
            // A null IpV4 is replaced by a default-constructed one, and its Mode then decides
            // between manual and auto.
            var ipV4 = IpV4 ?? new ConfigIpV4();
            if (ipV4.Mode == IPConfigMode.Explicit)
            {
                writer.WriteLine("method=manual");
                var gateway = string.IsNullOrWhiteSpace(ipV4.Gateway) ? "" : "," + ipV4.Gateway;
                writer.WriteLine($"address1={ipV4.Address}/{PrefixLength(ipV4.Netmask)}{gateway}");
            }
            else
            {
                writer.WriteLine("method=auto");
            }
            // With DhcpIpOnly the DNS servers are set here and those from DHCP are ignored.
            if (ipV4.Mode != IPConfigMode.DhcpIpAndDns)
            {
                var dns = new[] { ipV4.DnsSrv1, ipV4.DnsSrv2 }.Where(d => !string.IsNullOrWhiteSpace(d)).ToArray();
                if (dns.Any()) writer.WriteLine($"dns={string.Join(";", dns)};");
                if (ipV4.Mode == IPConfigMode.DhcpIpOnly) writer.WriteLine("ignore-auto-dns=true");
            }
            // The search suffix is written in every mode, including when DNS comes from DHCP.
            if (!string.IsNullOrWhiteSpace(ipV4.Suffix)) writer.WriteLine($"dns-search={ipV4.Suffix};");
            writer.WriteLine();

            // IPv6 is always written as automatic.
            writer.WriteLine("[ipv6]");
            writer.WriteLine("method=auto");
        }

        /// <summary>
        /// Which keys are written depends on the outer type (TLS, TTLS or PEAP) and on the inner
        /// option. Password and client certificate are mutually exclusive.
        /// </summary>
        private void WriteEap(TextWriter writer, EapConfig eap)
        {
            writer.WriteLine("[802-1x]");
            // The outer type is lowercased and followed by a semicolon; for example, TTLS gives
            // "eap=ttls;". A null type gives "eap=;".
            writer.WriteLine($"eap={eap.SelectedType?.ToString().ToLowerInvariant()};");
            writer.WriteLine($"identity={eap.Username}");
            // The anonymous outer identity applies only to tunnelled types, so it is skipped for
            // TLS.
            if (!string.IsNullOrWhiteSpace(eap.AnnonymusUsername) && eap.SelectedType != EAPTypes.TLS)
                writer.WriteLine($"anonymous-identity={eap.AnnonymusUsername}");
            // A client certificate is used either for outer TLS or for EAP-TLS as the inner method
            // of a tunnel.
            var clientCert = eap.SelectedType == EAPTypes.TLS || eap.SelectedInnerAuthOption == EAPInnerAuthOption.EAPTLS;
            // A password is written only when no certificate authenticates the client.
            if (eap.SelectedType != EAPTypes.TLS && !clientCert && !string.IsNullOrEmpty(eap.Password))
                writer.WriteLine($"password={eap.Password}");
            // The CA path is written whenever a root thumbprint is set, whatever the type.
            if (!string.IsNullOrWhiteSpace(eap.RootCertThumbprint))
                writer.WriteLine($"ca-cert={_settings.SysNetworkCertCA}");
            if (clientCert && !string.IsNullOrWhiteSpace(eap.ClientCertThumbprint))
            {
                // For outer TLS the keys are unprefixed. For inner EAP-TLS under TTLS or PEAP they
                // get the phase2- prefix, as in "phase2-client-cert".
                var prefix = eap.SelectedType == EAPTypes.TLS ? "" : "phase2-";
                writer.WriteLine($"{prefix}client-cert={_settings.SysNetworkCertClient}");
                writer.WriteLine($"{prefix}private-key={_settings.SysNetworkCertClientKey}");
                writer.WriteLine($"{prefix}private-key-password-flags=4");
            }
            if (eap.SelectedType == EAPTypes.TTLS || eap.SelectedType == EAPTypes.PEAP)
            {
                // When no inner option is chosen, MSCHAPV2 is assumed. EAPMD5 and EAPTLS map to
                // "md5" and "tls"; other options use their lowercased enum name.
                var inner = eap.SelectedInnerAuthOption ?? EAPInnerAuthOption.MSCHAPV2;
                var phase2 = inner == EAPInnerAuthOption.EAPMD5 ? "md5" : inner == EAPInnerAuthOption.EAPTLS ? "tls" : inner.ToString().ToLowerInvariant();
                // The key relies on enum order: options from EAPMD5 onward use phase2-autheap,
                // earlier ones phase2-auth. For example, EAPMD5 gives "phase2-autheap=md5".
                writer.WriteLine($"{(inner >= EAPInnerAuthOption.EAPMD5 ? "phase2-autheap" : "phase2-auth")}={phase2}");
            }
            if (eap.SelectedType == EAPTypes.PEAP && eap.SelectedAuthOption != null)
            {
                var option = eap.SelectedAuthOption.Value;
                // PEAPV0 and PEAPV1 set the version key, and the label options set the label key.
                // For example, PEAPLABEL1 gives "phase1-peaplabel=1".
                var key = option == EAPAuthOption.PEAPV0 || option == EAPAuthOption.PEAPV1 ? "phase1-peapver" : "phase1-peaplabel";
                var value = option == EAPAuthOption.PEAPV1 || option == EAPAuthOption.PEAPLABEL1 ? 1 : 0;
                writer.WriteLine($"{key}={value}");
            }
            // The message carries only the EAP type, no identity or password.
            _log.Debug($"802.1X section written for {eap.SelectedType}");
        }

        /// <summary>
        /// 255.255.255.0 gives 24; a missing or unparsable mask gives 24 too.
        /// </summary>
        private static int PrefixLength(string netmask) =>
            IPAddress.TryParse(netmask, out var mask)
                ? mask.GetAddressBytes().Sum(b => Enumerable.Range(0, 8).Count(i => (b & (1 << i)) != 0))
                : 24;
    }
}
