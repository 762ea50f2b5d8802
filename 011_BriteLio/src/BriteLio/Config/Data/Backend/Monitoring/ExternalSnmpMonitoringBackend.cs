/*
 * Queries printers over SNMP v1 or v3 for either a short identity lookup (manufacturer and model)
 * or a fuller monitoring snapshot (error flags, name, model, location, status). Each public method
 * passes a fixed OID list to RequestSnmp, which turns the address into an endpoint on the
 * configured port and picks a path by the selected version. V3 sends every OID in one
 * authenticated GET after an engine discovery, while V1 sends one GET per OID concurrently. The
 * returned variables are then folded into a result object, and a result with nothing usable
 * becomes null. The only shared state is the two read-only OID lists and the port read at
 * construction.
 */
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Lextm.SharpSnmpLib.Security;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.Printing;
using BriteLio.Transport.Models.SNMP;
using BriteLio.Transport.Models.SNMP.V3;
using System.Collections;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace BriteLio.Config.Data.Backend.Monitoring
{
    /// <summary>
    /// Reads printer identity and status over SNMP v1 or v3 on the UDP port SnmpPort names. Replies are matched by
    /// OID string, so the order of the OID lists does not matter.
    /// </summary>
    public class ExternalSnmpMonitoringBackend : IExternalSnmpMonitoringBackend
    {
        /// <summary>
        /// Queried by both GetPrinterMonitoringData overloads; every OID here has a matching case
        /// in HandleResult, so adding one also needs a case there.
        /// </summary>
        private readonly List<Variable> _monitoringOids = new()
        {
            new Variable(new ObjectIdentifier(OidProvider.hrPrinterDetectedErrorState)),
            new Variable(new ObjectIdentifier(OidProvider.prtGeneralPrinterName)),
            new Variable(new ObjectIdentifier(OidProvider.hrDeviceDescr)),
            new Variable(new ObjectIdentifier(OidProvider.sysLocation)),
            new Variable(new ObjectIdentifier(OidProvider.hrPrinterStatus)),
        };

        /// <summary>
        /// Queried by RequestPrinter; AddToDiscoveredPrinterInfo reads only these two OIDs.
        /// </summary>
        private readonly List<Variable> _printerInfoOids = new()
        {
            new Variable(new ObjectIdentifier(OidProvider.printerManufacture)),
            new Variable(new ObjectIdentifier(OidProvider.hrDeviceDescr)),
        };

        /// <summary>
        /// Milliseconds, applied separately to the v3 discovery, to the v3 request and to each v1
        /// per-OID request; the v1 requests run together, so their waits overlap rather than add
        /// up.
        /// </summary>
        private const int timeout = 1000;
        /// <summary>
        /// Read once from settings in the constructor and used for every endpoint.
        /// </summary>
        private readonly int port;

        public ExternalSnmpMonitoringBackend(ISettings settings) => port = settings.SnmpPort;

        public async Task<DiscoveredPrinterInfo> RequestPrinter(string ip, SnmpPrinterConfig snmpConfig)
        {
            // Unlike GetPrinterMonitoringData, nothing is caught here, so an unparsable address or
            // a v3 timeout reaches the caller as an exception.
            var reply = await RequestSnmp(ip, snmpConfig, _printerInfoOids);

            return AddToDiscoveredPrinterInfo(reply);
        }

        public async Task<DiscoveredPrinterInfo> RequestPrinter(string ip, SnmpGlobalConfig snmpConfig)
        {
            var reply = await RequestSnmp(ip, snmpConfig, _printerInfoOids);

            return AddToDiscoveredPrinterInfo(reply);
        }

        /// <summary>
        /// Keeps manufacturer and model, cleaned by RemoveNonAsciiChars. A null response yields an
        /// empty object. Any variable that is null or has no printable text makes the whole result
        /// null, as does a reply that set neither field.
        /// </summary>
        protected DiscoveredPrinterInfo AddToDiscoveredPrinterInfo(IEnumerable<Variable> response)
        {
            DiscoveredPrinterInfo info = new();

            if (response == null)
            {
                return info;
            }

            foreach (Variable? v in response)
            {
                if (RemoveNonAsciiChars(v) == null)
                {
                    return null;
                }
                switch ($".{v?.Id}")
                {
                    case OidProvider.printerManufacture:
                        info.Manufacturer = RemoveNonAsciiChars(v);
                        break;
                    case OidProvider.hrDeviceDescr:
                        info.Model = RemoveNonAsciiChars(v);
                        break;
                }

                // A manufacturer OID fills Manufacturer and hrDeviceDescr fills Model; a later
                // match for the same OID overwrites the earlier value.
                switch (v?.Id.ToString())
                {
                    case OidProvider.printerManufacture:
                        info.Manufacturer = RemoveNonAsciiChars(v);
                        break;
                    case OidProvider.hrDeviceDescr:
                        info.Model = RemoveNonAsciiChars(v);
                        break;
                }
            }

            if (info.Manufacturer is null && info.Model is null) return null;

            return info;
        }

        /// <summary>
        /// Returns null when SNMP is switched off in the global config, when the address or request
        /// throws (including the v3 timeout), or when HandleResult finds nothing usable.
        /// </summary>
        public async Task<PrinterMonitoringResponse> GetPrinterMonitoringData(string ip, SnmpGlobalConfig snmpConfig)
        {
            if (!snmpConfig.IsActive)
            {
                return null;
            }

            IEnumerable<Variable> reply;

            try
            {
                reply = await RequestSnmp(ip, snmpConfig, _monitoringOids);
            }
            catch (Exception e)
            {
                return null;
            }

            return HandleResult(reply);
        }

        /// <summary>
        /// Same as the global overload but with no IsActive check, so a per-printer config is
        /// always queried.
        /// </summary>
        public async Task<PrinterMonitoringResponse> GetPrinterMonitoringData(string ip, SnmpPrinterConfig snmpConfig)
        {
            IEnumerable<Variable> reply;

            try
            {
                reply = await RequestSnmp(ip, snmpConfig, _monitoringOids);
            }
            catch (Exception e)
            {
                return null;
            }

            return HandleResult(reply);
        }

        /// <summary>
        /// Skips null variables, such as v1 entries for OIDs that got no reply. Error state becomes
        /// a list of flag names and status becomes a PrinterStatus name, e.g. data 3 gives "IDLE".
        /// Returns null for a null response or when none of the five fields was filled.
        /// </summary>
        private PrinterMonitoringResponse HandleResult(IEnumerable<Variable> response)
        {
            PrinterMonitoringResponse monitoringResponse = new();

            if (response == null)
            {
                return null;
            }

            foreach (Variable? v in response)
            {
                if (v is null) continue;

                switch (v.Id.ToString())
                {
                    case OidProvider.hrPrinterDetectedErrorState:
                        // The mapper casts this data to OctetString, so a reply of another type
                        // throws here, outside the callers' try blocks.
                        monitoringResponse.Warning = SnmpResponseMapper.GetMappedErrorState(v.Data);
                        break;
                    case OidProvider.prtGeneralPrinterName:
                        monitoringResponse.Name = RemoveNonAsciiChars(v);
                        break;
                    case OidProvider.hrDeviceDescr:
                        monitoringResponse.Model = RemoveNonAsciiChars(v);
                        break;
                    case OidProvider.sysLocation:
                        monitoringResponse.Location = RemoveNonAsciiChars(v);
                        break;
                    case OidProvider.hrPrinterStatus:
                        monitoringResponse.Status = SnmpResponseMapper.GetMappedPrinterStatus(v.Data).ToString();
                        break;
                }
            }

            if(monitoringResponse.Warning is null 
                && monitoringResponse.Name is null 
                && monitoringResponse.Model is null 
                && monitoringResponse.Location is null 
                && monitoringResponse.Status is null)
            {
                return null;
            }

            return monitoringResponse;
        }

        /// <summary>
        /// NULs become spaces and the ends are trimmed. Each non-ASCII char is encoded as '?' and
        /// then every '?' is dropped, including any that were in the original text. For example "HP
        /// LaserJet\0\0" gives "HP LaserJet" and "Café" gives "Caf". Null data or a blank result
        /// gives null.
        /// </summary>
        private string RemoveNonAsciiChars(Variable input)
        {
            if (input?.Data is null)
            {
                return null;
            }

            var response = input.Data.ToString().Replace('\0', ' ').Trim();
            var mod = Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(response));
            var replaced = mod.Replace("?", "");

            return string.IsNullOrWhiteSpace(replaced) ? null : replaced;
        }

        /// <summary>
        /// DES or AES128 is keyed with the encryption passphrase; any other value gets
        /// DefaultPrivacyProvider, which sends the PDU unencrypted but still uses the given
        /// authentication provider.
        /// </summary>
        private IPrivacyProvider GetPrivacyProvider(SnmpV3Config authConfig, IAuthenticationProvider auth)
        {
            Privacy privacyType = authConfig.PrivacyType;
            OctetString key = new(authConfig.EncryptionPassphrase);

            switch (privacyType)
            {
                case Privacy.DES:
                    return new DESPrivacyProvider(key, auth);

                case Privacy.AES128:
                    return new AESPrivacyProvider(key, auth);

                default:
                    return new DefaultPrivacyProvider(auth);
            }
        }

        /// <summary>
        /// MD5 and SHA1 are keyed with the authentication passphrase.
        /// </summary>
        private IAuthenticationProvider GetAuthenticationProvider(SnmpV3Config authConfig)
        {
            AuthenticationType type = authConfig.AuthenticationType;
            OctetString key = new(authConfig.AuthenticationPassphrase);

            switch (type)
            {
                case AuthenticationType.MD5:
                    return new MD5AuthenticationProvider(key);

                case AuthenticationType.SHA1:
                    return new SHA1AuthenticationProvider(key);
                default:
                    // Unsupported authentication types yield null; the request then goes without
                    // authentication.
                    return null;
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the string is not an IP address literal; no
        /// host-name lookup is made.
        /// </summary>
        private IPEndPoint TryParseIPEndpoint(string ip)
        {
            try
            {
                return new IPEndPoint(IPAddress.Parse(ip), port);
            }
            catch (Exception e)
            {

            }

            return null;
        }

        /// <summary>
        /// Versions other than V1 and V3 return null. The monitoring path then returns null, while
        /// RequestPrinter returns an empty DiscoveredPrinterInfo.
        /// </summary>
        private async Task<IEnumerable<Variable>> RequestSnmp(string ip, SnmpPrinterConfig snmpConfig, List<Variable> oids)
        {
            var endpoint = GetRealEndpoint(ip);
            var selectedVersion = snmpConfig.SelectedVersion;

            switch (selectedVersion)
            {
                case SnmpVersion.V1:
                    return await V1(endpoint, oids, snmpConfig.V1Config.Community);

                case SnmpVersion.V3:
                    return await V3(endpoint, oids, snmpConfig.V3Config);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Same dispatch as the per-printer overload, reading the global config's v1 community or
        /// v3 credentials.
        /// </summary>
        private async Task<IEnumerable<Variable>> RequestSnmp(string ip, SnmpGlobalConfig snmpConfig, List<Variable> oids)
        {
            var endpoint = GetRealEndpoint(ip);
            SnmpVersion selectedVersion = snmpConfig.SelectedVersion;

            switch (selectedVersion)
            {
                case SnmpVersion.V1:
                    return await V1(endpoint, oids, snmpConfig.V1Config.Community);

                case SnmpVersion.V3:
                    return await V3(endpoint, oids, snmpConfig.V3Config);
                default:
                    return null;
            }
        }

        private IPEndPoint GetRealEndpoint(string ip)
        {
            var isValidIP = IPAddress.TryParse(ip, out var address);
            var endpoint = isValidIP ? TryParseIPEndpoint(address.ToString()) : TryParseIPEndpoint(ip);
            if (endpoint is null)
            {
                throw new Exception("Invalid Endpoint");
            }
            return endpoint;
        }

        /// <summary>
        /// Sends all OIDs in one v3 GET. The engine discovery is a blocking call that can wait up
        /// to timeout before the request is even built.
        /// </summary>
        private async Task<IEnumerable<Variable>> V3(IPEndPoint ip, List<Variable> oids, SnmpV3Config authConfig)
        {
            // Unsupported auth types fall back to the library's no-auth provider, which
            // GetPrivacyProvider then wraps.
            IAuthenticationProvider authentication = GetAuthenticationProvider(authConfig) ?? DefaultAuthenticationProvider.Instance;
            IPrivacyProvider privacy = GetPrivacyProvider(authConfig, authentication);
            OctetString username = new(authConfig.Username);
            // The discovery report carries the agent's engine ID, boots and time, which the v3
            // message needs before it can be authenticated and encrypted.
            ReportMessage discoverer = Messenger.GetNextDiscovery(SnmpType.GetRequestPdu).GetResponse(timeout, ip);
            Task<ISnmpMessage> request = new GetRequestMessage(Lextm.SharpSnmpLib.VersionCode.V3, Messenger.NextMessageId, Messenger.NextRequestId, username, oids, privacy, Messenger.MaxMessageSize, discoverer).GetResponseAsync(ip);
            // Races the request against a timeout-length delay; if the delay finishes first this
            // throws, which GetPrinterMonitoringData catches and RequestPrinter does not.
            if (await Task.WhenAny(request, Task.Delay(TimeSpan.FromMilliseconds(timeout))) != request)
            {
                throw new System.TimeoutException();
            }
            ISnmpMessage reply = await request;

            // Any nonzero PDU error status discards the whole reply.
            if (reply.Pdu().ErrorStatus.ToInt32() != 0)
            {
                return null;
            }

            // Drops OIDs the agent answers with NoSuchObject, so the result can hold fewer
            // variables than were requested.
            return reply.Pdu().Variables.Where((Variable v) => v.Data.GetType() != typeof(Lextm.SharpSnmpLib.NoSuchObject));
        }

        /// <summary>
        /// Returns the per-OID results in request order. An entry is null where that OID timed out
        /// or failed: HandleResult skips such entries, and AddToDiscoveredPrinterInfo returns null
        /// when it meets one.
        /// </summary>
        private async Task<IEnumerable<Variable>> V1(IPEndPoint ip, IEnumerable<Variable> oids, string community)
        {
            return await Task.WhenAll(oids.Select(async oid => await TryGetV1(ip, oid, new OctetString(community)))
                                          .Where(r => r != null));
        }

        /// <summary>
        /// Catches every exception, so a fault, a library timeout or the local delay finishing
        /// first all give null. Otherwise it returns the reply variable whose Id equals the
        /// requested one, or null if none does.
        /// </summary>
        private async Task<Variable> TryGetV1(IPEndPoint ip, Variable oid, OctetString community)
        {
            try
            {
                Task<IList<Variable>> request = Messenger.GetAsync(VersionCode.V1, ip, community, new List<Variable> { oid });

                var delay = Task.Delay(TimeSpan.FromMilliseconds(timeout));

                if (await Task.WhenAny(request, delay) == request)
                {
                    if (request.IsFaulted && request.Exception != null)
                    {
                        // Rethrows the faulted request's exception so the catch blocks below turn
                        // it into null.
                        throw request.Exception;
                    }

                    return request.Result.FirstOrDefault(i => i.Id.Equals(oid.Id));
                }

                return null;
            }
            catch (Lextm.SharpSnmpLib.Messaging.TimeoutException e)
            {
                return null;
            }
            catch (Exception e)
            {
                return null;
            }
        }
    }
}
