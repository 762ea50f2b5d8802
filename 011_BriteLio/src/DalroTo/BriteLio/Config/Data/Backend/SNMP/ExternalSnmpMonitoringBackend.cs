/*
 * Queries printers over SNMP on port 161 with a 1000 ms timeout. RequestPrinter fetches
 * manufacturer and model into a FindPrinterInfo, and the MonitorPrinter overloads fetch warning,
 * name, model, location and status into a PrinterMonitoringResponse. Both go through RequestSnmp,
 * which parses the address and dispatches on the configured version. V1 sends one get per OID and
 * drops failures, while V3 runs a discovery exchange and then sends a single get for all OIDs.
 * RemoveNonAsciiChars cleans text values.
 */
using System;
using System.Linq;
using System.Text;
using Lextm.SharpSnmpLib;
using DalroTo.BriteLio.Common.Logging;
using Lextm.SharpSnmpLib.Messaging;
using System.Collections.Generic;
using DalroTo.BriteLio.Transport.Models.SNMP;
using Lextm.SharpSnmpLib.Security;
using System.Net;
using DalroTo.BriteLio.Transport.Models.Service;
using DalroTo.BriteLio.Config.Data.Backend.Monitoring;

namespace DalroTo.BriteLio.Config.Data.Backend.SNMP
{
    public class ExternalSnmpMonitoringBackend : IExternalSnmpMonitoringBackend
    {
        /// <summary>
        /// Timeout in milliseconds, applied to each SNMP exchange on its own, so a V1 poll of five
        /// OIDs against a silent host can take about five seconds.
        /// </summary>
        private int _timeout = 1000;
        private int _port = 161;
        /// <summary>
        /// OIDs polled by MonitorPrinter. Each must match a case in ToPrinterMonitoring, or its
        /// value is ignored.
        /// </summary>
        private List<Variable> MonitoringOIDS = new List<Variable>
        {
            new Variable(new ObjectIdentifier(".1.3.6.1.2.1.25.3.5.1.2.1")),
            new Variable(new ObjectIdentifier(".1.3.6.1.2.1.1.5.0")),
            new Variable(new ObjectIdentifier(".1.3.6.1.2.1.25.3.2.1.3.1")),
            new Variable(new ObjectIdentifier(".1.3.6.1.2.1.1.6.0")),
            new Variable(new ObjectIdentifier(".1.3.6.1.2.1.25.3.5.1.1.1"))
        };

        /// <summary>
        /// OIDs polled by RequestPrinter. Each must match a case in ToFindPrinterInfo.
        /// </summary>
        private List<Variable> PrinterInfoOids = new List<Variable>
        {
            new Variable(new ObjectIdentifier(".1.3.6.1.2.1.43.8.2.1.14.1.1")),
            new Variable(new ObjectIdentifier(".1.3.6.1.2.1.25.3.2.1.3.1")),
        };

        public FindPrinterInfo RequestPrinter(string ip, BaseManagerSnmpConfig snmpConfig)
        {
            var response = RequestSnmp(ip, snmpConfig, PrinterInfoOids);
            return ToFindPrinterInfo(response);
        }

        protected FindPrinterInfo ToFindPrinterInfo(IEnumerable<Variable> response)
        {
            var printerInfo = new FindPrinterInfo();

            // A null response yields an empty FindPrinterInfo rather than null, unlike
            // ToPrinterMonitoring.
            if (response == null)
            {
                return printerInfo;
            }

            foreach (var variable in response)
            {
                // One variable without usable text makes the whole result null. Because V1 results
                // are enumerated lazily, the remaining OIDs are then never requested.
                if (RemoveNonAsciiChars(variable) == null)
                {
                    return null;
                }

                switch (variable?.Id.ToString())
                {
                    case ".1.3.6.1.2.1.43.8.2.1.14.1.1":
                        printerInfo.Manufacturer = RemoveNonAsciiChars(variable);
                        break;
                    case ".1.3.6.1.2.1.25.3.2.1.3.1":
                        printerInfo.Model = RemoveNonAsciiChars(variable);
                        break;
                }
            }

            // Both fields can only be null here when the response was empty or no variable matched
            // a case, and that counts as no printer found.
            if (printerInfo.Manufacturer == null && printerInfo.Model == null)
            {
                return null;
            }
            return printerInfo;
        }

        public PrinterMonitoringResponse MonitorPrinter(string ip, SnmpGlobalConfig snmpConfig)
        {
            // An inactive global configuration skips polling entirely. The per-printer overload
            // below has no such check.
            if (!snmpConfig.IsActive)
            {
                return null;
            }

            // The cast makes overload resolution pick the private BaseManagerSnmpConfig overload
            // instead of calling this method again.
            return MonitorPrinter(ip, (BaseManagerSnmpConfig)snmpConfig);
        }

        public PrinterMonitoringResponse MonitorPrinter(string ip, SnmpPrinterConfig snmpConfig)
        {
            return MonitorPrinter(ip, (BaseManagerSnmpConfig)snmpConfig);
        }

        private PrinterMonitoringResponse MonitorPrinter(string ip, BaseManagerSnmpConfig snmpConfig)
        {
            var response = RequestSnmp(ip, snmpConfig, MonitoringOIDS);
            return ToPrinterMonitoring(response);
        }

        private PrinterMonitoringResponse ToPrinterMonitoring(IEnumerable<Variable> response)
        {
            var printerMonitoring = new PrinterMonitoringResponse();

            if (response == null)
            {
                return null;
            }

            foreach (var variable in response)
            {
                switch (variable.Id.ToString())
                {
                    case ".1.3.6.1.2.1.25.3.5.1.2.1":
                        // SnmpResponseMapper maps Warning and Status from the raw data. The other
                        // fields take cleaned text.
                        printerMonitoring.Warning = SnmpResponseMapper.MapError(variable.Data);
                        break;
                    case ".1.3.6.1.2.1.1.5.0":
                        printerMonitoring.Name = RemoveNonAsciiChars(variable);
                        break;
                    case ".1.3.6.1.2.1.25.3.2.1.3.1":
                        printerMonitoring.Model = RemoveNonAsciiChars(variable);
                        break;
                    case ".1.3.6.1.2.1.1.6.0":
                        printerMonitoring.Location = RemoveNonAsciiChars(variable);
                        break;
                    case ".1.3.6.1.2.1.25.3.5.1.1.1":
                        printerMonitoring.Status = SnmpResponseMapper.MapStatus(variable.Data).ToString();
                        break;
                    default:
                        break;
                }
            }

            // When no field received a value, the result is null, the same as for a null response.
            if (printerMonitoring.Warning == null &&
                printerMonitoring.Name == null &&
                printerMonitoring.Model == null &&
                printerMonitoring.Location == null &&
                printerMonitoring.Status == null)
            {
                return null;
            }
            return printerMonitoring;
        }

        private string RemoveNonAsciiChars(Variable input)
        {
            if (input?.Data == null)
            {
                return null;
            }

            // NUL characters become spaces and the ends are trimmed. ASCII encoding then turns
            // each non-ASCII character into '?', and every '?' is removed, including any that were
            // in the original text. For example, "Café\0" becomes "Café", then "Caf?", then "Caf".
            // Whitespace-only results become null.
            var withoutNull = input.Data.ToString().Replace('\0', ' ').Trim();
            var onlyAscii = Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(withoutNull)).Replace("?", "");
            return string.IsNullOrWhiteSpace(onlyAscii) ? null : onlyAscii;
        }

        private IPrivacyProvider GetPrivacyProvider(AuthorizationConfig authConfig, IAuthenticationProvider auth)
        {
            // DES and AES use the encryption passphrase together with the authentication provider.
            // Any other type gets DefaultPrivacyProvider, which does not encrypt.
            var privacyType = authConfig.PrivacyType;
            var passphrase = new OctetString(authConfig.EncryptionPassphrase);
            switch (privacyType)
            {
                case Privacy.DES:
                    return new DESPrivacyProvider(passphrase, auth);
                case Privacy.AES:
                    return new AESPrivacyProvider(passphrase, auth);
                default:
                    return new DefaultPrivacyProvider(auth);
            }
        }

        private IAuthenticationProvider GetAuthenticationProvicer(AuthorizationConfig authConfig)
        {
            var authType = authConfig.AuthenticationType;
            var passphrase = new OctetString(authConfig.AuthenticationPassphrase);

            // Types other than MD5 and SHA1 return null, which V3 replaces with
            // DefaultAuthenticationProvider.Instance.
            switch (authType)
            {
                case AuthenticationType.MD5:
                    return new MD5AuthenticationProvider(passphrase);
                case AuthenticationType.SHA1:
                    return new SHA1AuthenticationProvider(passphrase);
                default:
                    return null;
            }
        }

        private IPEndPoint TryParseIPEndpoint(string ip)
        {
            try
            {
                // The port is fixed at 161. A failed parse returns null instead of throwing.
                return new IPEndPoint(IPAddress.Parse(ip), _port);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private IEnumerable<Variable> RequestSnmp(string ip, BaseManagerSnmpConfig snmpConfig, List<Variable> OIDS)
        {
            // The address is resolved before the version switch, so an invalid address throws even
            // when the version is neither V1 nor V3.
            var realEndpoint = GetRealEndpoint(ip);
            var version = snmpConfig.SelectedVersion;

            switch (version)
            {
                case SnmpVersion.V1:
                    // Only the first community string, or the first V3 configuration, is used.
                    var communityString = snmpConfig.V1Config.CommunityStrings.FirstOrDefault().Community;
                    return V1(realEndpoint, OIDS, communityString);
                case SnmpVersion.V3:
                    var authorization = snmpConfig.V3Config.Configurations.FirstOrDefault();
                    return V3(realEndpoint, OIDS, authorization);
            }
            // Any other version returns null, which each result mapper treats as its null-response
            // case.
            return null;
        }

        private IPEndPoint GetRealEndpoint(string ip)
        {
            IPAddress ipAddress = null;
            // A valid literal is re-parsed from its ToString form. A string that is not an IP
            // literal fails again, so host names are not resolved and end in the exception below.
            var ipEndpoint = IPAddress.TryParse(ip, out ipAddress) ? TryParseIPEndpoint(ipAddress.ToString()) : TryParseIPEndpoint(ip);

            if (ipEndpoint == null)
            {
                throw new Exception("Invalid Endpoint");
            }

            return ipEndpoint;
        }

        public IEnumerable<Variable> V3(IPEndPoint ip, List<Variable> oids, AuthorizationConfig authConfig)
        {
            var authenticationProvider = GetAuthenticationProvicer(authConfig) ?? DefaultAuthenticationProvider.Instance;
            var privacyProvider = GetPrivacyProvider(authConfig, authenticationProvider);

            var userName = new OctetString(authConfig.Username);
            // The discovery exchange obtains the report that the following request needs in order
            // to address the agent. No exception is caught in this method, so a timeout or failure
            // propagates to the caller.
            var discovery = Messenger.GetNextDiscovery(SnmpType.GetRequestPdu);
            var report = discovery.GetResponse(_timeout, ip);
            var message = new GetRequestMessage(
                    VersionCode.V3,
                    Messenger.NextMessageId,
                    Messenger.NextRequestId,
                    userName,
                    oids,
                    privacyProvider,
                    Messenger.MaxMessageSize,
                    report);
            var request = message.GetResponse(_timeout, ip);

            // A nonzero error status discards the whole reply. Otherwise, variables the agent
            // reports as NoSuchObject are filtered out.
            if (request.Pdu().ErrorStatus.ToInt32() != 0)
            {
                return null;
            }

            return request.Pdu().Variables.Where(v => v.Data.GetType() != typeof(NoSuchObject));
        }

        private IEnumerable<Variable> V1(IPEndPoint ip, IEnumerable<Variable> oids, string community)
        {
            // Each OID gets its own V1 get, so one failing OID does not spoil the others. The
            // query is deferred and runs only when the caller enumerates it.
            return oids.Select(oid => TryGetV1(ip, oid, new OctetString(community))).Where(r => r != null);
        }

        public Variable TryGetV1(IPEndPoint ip, Variable oid, OctetString community)
        {
            try
            {
                // Only the first returned variable is kept. A timeout or any other exception
                // yields null, which V1 filters out.
                return Messenger.Get(VersionCode.V1, ip, community, new List<Variable> { oid }, _timeout).FirstOrDefault();
            }
            catch (Lextm.SharpSnmpLib.Messaging.TimeoutException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
