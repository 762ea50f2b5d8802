/*
 * Generates dhclient configuration text from the IPv4 part of a network config. Both variants
 * start with the same general lines. Plain DHCP mode requests options without DNS servers or
 * domain search and pins the configured DNS servers and suffix with supersede lines, while every
 * other mode also requests the DNS options from the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using DalroTo.BriteLio.Transport.Models.Network;

namespace DalroTo.BriteLio.Config.File.Writer
{
    public class DhClientFile:FileWriterBase
    {
        private NetworkConfig _networkConfig;

        private string General { get; } = @"option rfc3442-classless-static-routes code 121 = array of unsigned integer 8; 
send host-name = gethostname()";
        private string DhcpAndDns { get; } = @"request subnet-mask, broadcast-address, time-offset, routers, domain-name, domain-name-servers, domain-search, 
host-name, dhcp6.name-servers, dhcp6.domain-search, netbios-name-servers, netbios-scope, interface-mtu, 
rfc3442-classless-static-routes, ntp-servers;";
        private string DhcpOnly { get; } = @"request subnet-mask, broadcast-address, time-offset, routers, host-name,netbios-name-servers, netbios-scope, 
interface-mtu, rfc3442-classless-static-routes, ntp-servers;";

        public DhClientFile(NetworkConfig config)
        {
            this._networkConfig = config;
        }

        protected override void WriteIntern(TextWriter writer)
        {
            // Write output is exactly ToString, so both give the same text.
            writer.Write(this.ToString());
        }

        public override string ToString()
        {
            // Only IPConfigMode.DHCP takes the DNS-override path; Auto, Static and any other mode
            // fall through to DhcpDnsConf.
            if (this._networkConfig.IpV4.Mode == IPConfigMode.DHCP) return DhcpOnlyConf();
            return DhcpDnsConf();
        }

        private string DhcpDnsConf()
        {
            // No newline follows the request list here, unlike DhcpOnlyConf, where every line ends
            // with AppendLine.
            return $"{this.General}{Environment.NewLine}{DhcpAndDns}";
        }

        private string DhcpOnlyConf()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(this.General);
            sb.AppendLine(this.DhcpOnly);
            var dnsCfgs = new List<string>();
            if (!string.IsNullOrWhiteSpace(this._networkConfig.IpV4.DnsSrv1))
                dnsCfgs.Add(this._networkConfig.IpV4.DnsSrv1);
            if (!string.IsNullOrWhiteSpace(this._networkConfig.IpV4.DnsSrv2))
                dnsCfgs.Add(this._networkConfig.IpV4.DnsSrv2);
            if (dnsCfgs.Any())
            {
                sb.AppendLine($"supersede domain-name-servers {string.Join(",", dnsCfgs)};");
            }

            // The suffix is written quoted as the domain-name value, replacing any name the server
            // sends.
            if (!string.IsNullOrWhiteSpace(this._networkConfig.IpV4.Suffix))
            {
                sb.AppendLine($"supersede domain-name \"{this._networkConfig.IpV4.Suffix}\";");
            }
            return sb.ToString();
        }
    }
}
