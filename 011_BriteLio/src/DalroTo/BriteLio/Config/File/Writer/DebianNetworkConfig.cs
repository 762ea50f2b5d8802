/*
 * Writes a Debian-style interfaces file for one network interface: a loopback stanza, an auto line
 * for the interface, then an IPv4 stanza and an IPv6 stanza when those configs are set. The
 * interface name comes from the constructor and is reused in every stanza.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using DalroTo.BriteLio.Common.Attribute.Validation;
using DalroTo.BriteLio.Transport.Models.EAP;
using DalroTo.BriteLio.Transport.Models.Network;

namespace DalroTo.BriteLio.Config.File.Writer
{
    public class DebianNetworkConfig : FileWriterBase
    {

        public DebianNetworkConfig(string iface)
        {
            this.Interface = iface;
        }

        public string Interface { get; private set; }

        [ValidateObject]
        public ConfigIpV4 IpV4 { get; set; }

        [ValidateObject]
        public ConfigIpV6 IpV6 { get; set; }

        [ValidateObject]
        public EapConfig eapConfig { get; set; }

        protected override void WriteIntern(TextWriter writer)
        {
            writer.WriteLine(@"auto lo");
            writer.WriteLine(@"iface lo inet loopback");
            writer.WriteLine($"auto {Interface}");
            WriteIpConfig(writer, this.IpV4);
            WriteIpConfig(writer, this.IpV6);
        }

        /// <summary>
        /// This overload is chosen for IpV4, while IpV6 goes to the ConfigIpV6 overload below; a
        /// null config writes nothing.
        /// </summary>
        private void WriteIpConfig(TextWriter writer, ConfigIpV4 config)
        {
            if (null == config) return;
            switch (config.Mode)
            {
                // DHCP and Auto both produce the same dhcp stanza.
                case IPConfigMode.DHCP:
                case IPConfigMode.Auto:
                    writer.WriteLine($"iface {Interface} inet dhcp");
                    break;
                case IPConfigMode.Static:
                    writer.WriteLine($"iface {Interface} inet static");
                    writer.WriteLine($"    address {config.Address}");
                    writer.WriteLine($"    netmask {config.Netmask}");
                    // The gateway line is left out when the gateway is empty or whitespace.
                    if (!string.IsNullOrWhiteSpace(config.Gateway))
                        writer.WriteLine($"    gateway {config.Gateway}");
                    break;
                default:
                    // An unknown mode throws; because FileWriterBase.Write returns only after
                    // WriteIntern completes, no partial text is returned.
                    throw new NotImplementedException(string.Format("{0} option unknown: {1}", "IPConfigMode", config.Mode));
            }

            // The wired supplicant options attach only to the IPv4 stanza, and only when an EAP
            // config is set and active.
            if (eapConfig != null && eapConfig.IsActive)
            {
                writer.WriteLine(@"    wpa-conf /var/dalroto/config/wpa_supplicant/wpa_supplicant.conf");
                writer.WriteLine($"    wpa-driver wired");
            }
        }

        private void WriteIpConfig(TextWriter writer, ConfigIpV6 config)
        {
            if (config == null) return;
            // Any non-null IPv6 config yields autoconfiguration; no IPv6 fields are read.
            writer.WriteLine($"iface {Interface} inet6 auto");
        }
        
    }
}
