/*
 * Builds the text of an snmpd configuration file by appending generated sections to a template
 * read from embedded resources. The constructor stores the agent, global, printer, status and
 * network settings and loads the template once. WriteIntern, reached through FileWriterBase.Write,
 * then joins these parts in order: the template, the v1 community section, the v3 user section,
 * the per-printer proxy section, a software version table and an optional sysLocation line. The v1
 * and v3 access lines limit clients to the view systemonly, which the version section extends with
 * the installed-software subtree. Proxy entries use each printer's own SNMP settings and fall back
 * to the global ones.
 */
using System;
using System.IO;
using System.Text;
using BriteLio.Transport.Models.SNMP;
using System.Collections.Generic;
using BriteLio.Transport.Models.Maintenance;
using BriteLio.Transport.Models.Network;
using BriteLio.Transport.Models.Printing;
using BriteLio.Transport.Models.SNMP.V3;

namespace BriteLio.Config.File.Writer
{
    public class SnmpdConfig : FileWriterBase
    {
        private readonly SystemStatus _systemStatus;
        private readonly NetworkConfig _networkConfig;
        /// <summary>
        /// Template text loaded from the embedded snmpd resource in the constructor; WriteIntern
        /// puts it first, so generated lines follow whatever it already defines.
        /// </summary>
        private string initConfig;
        private SnmpAgentConfig _snmpAgentConfig;
        private SnmpGlobalConfig _globalConfig;
        /// <summary>
        /// Printers that get proxy entries; when null, GetProxyconfig writes only its section
        /// header.
        /// </summary>
        private IEnumerable<Printer> _printer;

        /// <summary>
        /// Section header format with one placeholder for the section name; because it ends in a
        /// newline and is added with AppendLine, each header is followed by an empty line.
        /// </summary>
        private string separator = "################################ {0} ################################\n";

        /// <summary>
        /// Produces the four override lines that publish one row of the HOST-RESOURCES-MIB
        /// hrSWInstalledTable; each column OID below gets the row Index appended as its instance
        /// suffix.
        /// </summary>
        private class HrSwInstalledEntry
        {
            public uint Index;
            public string Name;
            private readonly uint _type;
            const string Date = "0000";
            const string HrSwInstalledIndex = "1.3.6.1.2.1.25.6.3.1.1";

            const string HrSwInstalledName = "1.3.6.1.2.1.25.6.3.1.2";
            const string HrSwInstalledType = "1.3.6.1.2.1.25.6.3.1.4";
            const string HrSwInstalledDate = "1.3.6.1.2.1.25.6.3.1.5";

            public HrSwInstalledEntry()
            {
                _type = 4;
            }
            public override string ToString()
            {
                var sb = new StringBuilder();
                // Example: Index 2 with Name "Frontend 1.0" gives override
                // 1.3.6.1.2.1.25.6.3.1.1.2 integer 2 followed by the name line with the quoted
                // text, so the row index appears both in each OID and as the index value.
                sb.AppendLine($"override {HrSwInstalledIndex}.{Index} integer    {Index}");
                sb.AppendLine($"override {HrSwInstalledName}.{Index}  octet_str  \"{Name}\"");
                sb.AppendLine($"override {HrSwInstalledType}.{Index}  uinteger   {_type}");
                sb.AppendLine($"override {HrSwInstalledDate}.{Index}  octet_str  \"{Date}\"");
                return sb.ToString();
            }

        }



        public SnmpdConfig(SnmpAgentConfig agentConfig, SnmpGlobalConfig globalConfig,
            IEnumerable<Printer> printer,
            SystemStatus systemStatus, NetworkConfig networkConfig)
        {
            _printer = printer;
            _globalConfig = globalConfig;
            _snmpAgentConfig = agentConfig;
            _systemStatus = systemStatus;
            _networkConfig = networkConfig;
            // The resource is held as bytes; wrapping them in a stream lets StreamReader decode
            // them to text, and the using block releases the stream after the single read.
            var stream = new MemoryStream(Properties.Resources.snmpd);
            using (stream)
            {
                var streamReader = new StreamReader(stream);
                initConfig = streamReader.ReadToEnd();
            }
        }

        protected override void WriteIntern(TextWriter writer)
        {
            // Each helper returns text ending in a newline and AppendLine adds another, so the
            // sections come out separated by blank lines.
            var sb = new StringBuilder();
            sb.AppendLine(initConfig);
            sb.AppendLine(string.Format("{0}", GetSnmpV1(_snmpAgentConfig)));
            sb.AppendLine(string.Format("{0}", GetSnmpV3(_snmpAgentConfig)));
            sb.AppendLine(string.Format("{0}", GetProxyconfig(_snmpAgentConfig)));
            sb.AppendLine(string.Format("{0}", GetVersions()));
            sb.AppendLine(string.Format("{0}", GetSysLocationOverride()));
            writer.Write(sb.ToString());
        }

        private string GetSysLocationOverride()
        {
            // Null-conditional access treats a missing network config or description like an empty
            // location, in which case only the separating newline from WriteIntern is written.
            if (string.IsNullOrWhiteSpace(this._networkConfig?.Desc?.Location))
            {
                return "";
            }
            return $"sysLocation {this._networkConfig?.Desc?.Location}";
        }

        private string GetVersions()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(Environment.NewLine);
            // Adds the hrSWInstalledTable subtree to the view systemonly; the v1 community and v3
            // user lines grant only this view, so without it those clients could not read the rows
            // below.
            sb.AppendLine("view   systemonly  included   .1.3.6.1.2.1.25.6.3");
            // Rows use indexes 1 to 5; each index must stay unique because it forms the OID
            // instance, and the version strings come straight from the system status.
            sb.AppendLine(new HrSwInstalledEntry { Index = 1, Name = $"Firmware {_systemStatus.Firmware}" }.ToString());
            sb.AppendLine(new HrSwInstalledEntry { Index = 2, Name = $"Frontend {_systemStatus.Frontend}" }.ToString());
            sb.AppendLine(new HrSwInstalledEntry { Index = 3, Name = $"Personal Printing {_systemStatus.PersonalPrinting}" }.ToString());
            sb.AppendLine(new HrSwInstalledEntry { Index = 4, Name = $"DalroTo Client {_systemStatus.ThnuClnt}" }.ToString());
            sb.AppendLine(new HrSwInstalledEntry { Index = 5, Name = $"Ezeep Client {_systemStatus.EzeepClient}" }.ToString());
            sb.AppendLine(Environment.NewLine);
            return sb.ToString();
        }

        private string GetSnmpV1(SnmpAgentConfig config)
        {
            var sb = new StringBuilder();
            sb.AppendLine(string.Format(this.separator, "v1conf "));
            // A null config, or V1Enabled being false or null, leaves only the header.
            if (config?.V1Enabled != true)
            {
                return sb.ToString();
            }
            // Wrapping the single V1Config in an array keeps the loop form; at most one community
            // line is written, and a blank community writes nothing.
            foreach (var cmn in new[] { config.V1Config })
            {
                if (!string.IsNullOrWhiteSpace(cmn.Community))
                {
                    var write = cmn.WriteRight ? "rwcommunity" : "rocommunity";
                    // Example: community public with WriteRight true gives rwcommunity public
                    // default -V systemonly, allowing that community from any source but only
                    // within the systemonly view.
                    sb.AppendLine($"{write} {cmn.Community} default -V systemonly");
                }
            }            
            return sb.ToString();
        }

        /// <summary>
        /// Entspricht den Einträgen createUser rouser/rwuser auth / priv privacy sha1"key" privacy aes"key"
        /// Beispiel: createUser admin auth sha1 "key"
        /// </summary>
        private string GetSnmpV3(SnmpAgentConfig config)
        {
            var sb = new StringBuilder();
            sb.AppendLine(string.Format(this.separator, "v3conf"));
            // Disabled v3 or a missing user config leaves only the header.
            if (config == null || config.V3Enabled == false || config.V3Config == null)
            {
                return sb.ToString();
            }
            foreach (var cfg in new[] { config.V3Config })
            {
                if (cfg != null && string.IsNullOrWhiteSpace(cfg.Username) == false)
                {
                    // Enum values are written by their names, and the passphrases are wrapped in
                    // double quotes.
                    var passAuth = $"{cfg.AuthenticationType} \"{cfg.AuthenticationPassphrase}\"";
                    // Without privacy the privacy part is empty, leaving a trailing space on the
                    // createUser line, and the access line requires only auth; with privacy it
                    // requires priv.
                    var passPriv = cfg.PrivacyType == Privacy.None ? "" : $"{cfg.PrivacyType} \"{cfg.EncryptionPassphrase}\"";
                    var write = cfg.WriteRight ? "rwuser" : "rouser";
                    var type = cfg.PrivacyType == Privacy.None ? "auth" : "priv";
                    // Example: user admin, WriteRight false, PrivacyType None gives a createUser
                    // admin line with the auth type name and quoted passphrase, then rouser admin
                    // auth -V systemonly.
                    sb.AppendLine($"createUser {cfg.Username} {passAuth} {passPriv}");
                    sb.AppendLine($"{write} {cfg.Username} {type} -V systemonly");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Entspricht dem Eintrag
        /// group proxygroup [v1|v2c|v3] [proxyuser]
        /// com2sec -Cn "printerid" [proxyuser] default "printerid"
        /// access proxygroup "printerid" any noauth prefix proxyview none none
        /// proxy -Cn "printerid" -v [1|2c|3] Für V1 und V2 -c "community" "computername"/"ip"
        /// proxy -Cn "printerid" -v 3 -u "username" auth password "computername"/"ip"
        /// proxy -Cn "printerid" -v 3 -u "username" priv password "computername"/"ip"
        /// </summary>
        public string GetProxyconfig(SnmpAgentConfig agent)
        {
            var sb = new StringBuilder();
            sb.AppendLine(string.Format(this.separator, "proxy"));
            // Proxying needs both the global switch and an enabled v1 or v3 agent; if either is
            // missing, or the printer list is null, only the header is returned.
            var global = _globalConfig?.ProxyEnabled == true;
            var useV1OrV3 = agent?.V1Enabled == true || agent?.V3Enabled == true;

            if (!global || !useV1OrV3)
            {
                return sb.ToString();
            }
            if (_printer == null)
            {
                return sb.ToString();
            }

            // Group lines for v1 and v2c are added whenever proxying is on, which the check above
            // already ties to the v1 or v3 agent.
            sb.AppendLine("group proxygroup v1 proxyuser");
            sb.AppendLine("group proxygroup v2c proxyuser");
            // Each printer gets its own context entries; printers with neither their own config
            // nor an active global config are skipped.
            foreach (var p in _printer)
            {
                var snmpConfig = GetPrinterOrGlobal(p);
                if (snmpConfig == null)
                {
                    // der Drucker hat keine Globalen oder Eigene Konfiguration
                    continue;
                }
                sb.AppendLine(AddPrinterProxyNode(snmpConfig, p));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns the printer's own SNMP config when set; otherwise, when the global config is
        /// active, a new config copying its selected version and v1/v3 settings; otherwise null.
        /// </summary>
        private SnmpPrinterConfig GetPrinterOrGlobal(Printer printer)
        {
            SnmpPrinterConfig snmpConfig = null;
            if (printer?.SnmpConfig != null)
            {
                snmpConfig = printer.SnmpConfig;
            }
            else if (_globalConfig.IsActive)
            {
                snmpConfig = new SnmpPrinterConfig { SelectedVersion = _globalConfig.SelectedVersion, V1Config = _globalConfig.V1Config, V3Config = _globalConfig.V3Config };
            }
            return snmpConfig;
        }


        private static string AddPrinterProxyNode(SnmpPrinterConfig snmpConfig, Printer printer)
        {
            var version = snmpConfig.SelectedVersion;
            var sb = new StringBuilder();
            // Only V1 and V3 produce entries; any other selected version yields an empty string,
            // which AppendLine still turns into a blank line.
            sb.AppendLine(SnmpVersion.V1 == version
                ? GetV1ProxyNodes(snmpConfig, printer)
                : (SnmpVersion.V3 == version ? GetV3ProxyNodes(snmpConfig, printer) : ""));
            return sb.ToString();
        }

        private static string GetV1ProxyNodes(SnmpPrinterConfig snmpConfig, Printer printer)
        {
            // printer?.PrnUIdx == null is also true for a null printer, so both cases throw
            // ArgumentException before any line is written.
            var computer = printer?.Address?.Computer;
            if (printer?.PrnUIdx == null) throw new ArgumentException("printer can not be null");


            var sb = new StringBuilder();
            foreach (var cmn in new[] { snmpConfig.V1Config })
            {
                if (!string.IsNullOrWhiteSpace(cmn.Community))
                {
                    sb.AppendLine($"com2sec -Cn {printer.PrnUIdx} proxyuser default {printer.PrnUIdx}");
                    sb.AppendLine($"access proxygroup {printer.PrnUIdx} any noauth prefix proxyview none none");
                    sb.AppendLine($@"proxy -Cn {printer.PrnUIdx} -v 1 -c {cmn.Community} {computer} .1.3");
                }
            }
            return sb.ToString();
        }

        private static string GetV3ProxyNodes(SnmpPrinterConfig snmpConfig, Printer printer)
        {
            if (printer?.PrnUIdx == null) throw new ArgumentException("printer can not be null");
            var computer = printer.Address.Computer;
            var sb = new StringBuilder();
            foreach (var cfg in new[] { snmpConfig.V3Config })
            {
                if (!string.IsNullOrWhiteSpace(cfg.Username))
                {
                    // When a privacy type is set, the level is authPriv and -x/-X carry the
                    // privacy type name and the quoted encryption passphrase; with Privacy.None
                    // the level is authNoPriv and the privacy part is empty.
                    var level = cfg.PrivacyType.Equals(Privacy.None) ? "authNoPriv" : "authPriv";
                    var auth = $"-a {cfg.AuthenticationType} -A \"{cfg.AuthenticationPassphrase}\"";
                    var priv = cfg.PrivacyType.Equals(Privacy.None) ? "" : $"-x {cfg.PrivacyType} -X \"{cfg.EncryptionPassphrase}\"";
                    // AppendLine of a newline puts a blank separation before each printer's v3
                    // block.
                    sb.AppendLine(Environment.NewLine);
                    sb.AppendLine($"com2sec -Cn {printer.PrnUIdx} proxyuser default {printer.PrnUIdx}");
                    sb.AppendLine($"access proxygroup {printer.PrnUIdx} any noauth prefix proxyview none none");
                    // With Privacy.None the empty privacy part leaves a double space between the
                    // -A passphrase and -l authNoPriv, followed by the printer address and the
                    // .1.3 subtree.
                    sb.AppendLine($"proxy -Cn {printer.PrnUIdx} -v 3 -u {cfg.Username} {auth} {priv} -l {level} {computer} .1.3");
                }
            }
            return sb.ToString();
        }
    }
}
