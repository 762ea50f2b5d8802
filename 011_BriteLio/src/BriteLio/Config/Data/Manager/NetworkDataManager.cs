/*
 * Keeps the network configuration in an internal backend and an external backend, supplying the
 * load, merge and save hooks of DataManagerBase. Merging starts from the internal copy and
 * overwrites it with the hostname, IPv4/IPv6 addressing and MAC read externally. The internal save
 * writes the data as is. The external save first checks the EAP certificate thumbprints against
 * the certificate store and writes only when network, hostname or EAP fields differ from the old
 * data. It then restarts the network and the SNMP daemon as the detected changes require.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BriteLio.Common.Certificates;
using BriteLio.Common.Logging;
using BriteLio.Config.Data.Backend.Network;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.Network;

namespace BriteLio.Config.Data.Manager
{
    public class NetworkDataManager : DataManagerBase<NetworkConfig>, INetworkDataManager
    {
        private readonly IInternalNetworkDataBackend _InternalNetworkDataBackend;
        private readonly IexternalNetworkDataBackend _externalNetworkDataBackend;
        private readonly IHost _host;
        private readonly ICertificateStore _certStore;
        private readonly ILogHandler _log;
        private readonly ISettings _settings;
        /// <summary>
        /// May be null: the constructor stores it without the check the other dependencies get.
        /// </summary>
        private readonly ISnmpAgentManager _snmpAgent;

        public NetworkDataManager(ILogService logService, IHost host, ISettings settings, IInternalNetworkDataBackend InternalNetworkDataBackend, IexternalNetworkDataBackend externalNetworkDataBackend, ICertificateStore certStore, ISnmpAgentManager snmpAgent)
        {
            _log = logService.GetHandler(this);
            _host = host ?? throw new ArgumentNullException(nameof(host));
            this._InternalNetworkDataBackend = InternalNetworkDataBackend ?? throw new ArgumentNullException(nameof(InternalNetworkDataBackend));
            _externalNetworkDataBackend = externalNetworkDataBackend ?? throw new ArgumentNullException();
            _certStore = certStore ?? throw new ArgumentNullException();
            _settings = settings ?? throw new ArgumentNullException();
            _snmpAgent = snmpAgent;
        }

        protected override NetworkConfig GetInternalData()
        {
            return _InternalNetworkDataBackend.LoadData();
        }

        protected override NetworkConfig GetExternalData()
        {
            return _externalNetworkDataBackend.LoadData();
        }

        protected override NetworkConfig GetMergedData(NetworkConfig dataIntern, NetworkConfig dataExtern)
        {
            // The external hostname wins whenever the external Desc and its Hostname are both
            // non-null; otherwise the internal one is kept.
            dataIntern.Desc.Hostname = dataExtern.Desc?.Hostname ?? dataIntern.Desc.Hostname;

            // A missing internal IPv4 block is replaced by the external object itself rather than
            // a copy of its fields, so the result may share that instance with dataExtern.
            if (dataIntern.IpV4 == null)
            {
                dataIntern.IpV4 = dataExtern.IpV4;
            }
            else if (dataExtern.IpV4 != null)
            {
                // Suffix is copied here because MergeIpConfig does not copy it; this only happens
                // when both sides have an IPv4 block.
                dataIntern.IpV4.Suffix = dataExtern.IpV4.Suffix;

                MergeIpConfig(dataIntern.IpV4, dataExtern.IpV4);
            }

            if (dataIntern.IpV6 == null)
            {
                dataIntern.IpV6 = dataExtern.IpV6;
            }
            else if (dataExtern.IpV6 != null)
            {
                MergeIpConfig(dataIntern.IpV6, dataExtern.IpV6);
            }

            // The MAC always comes from the external data, even when it is null.
            dataIntern.Desc.MAC = dataExtern.Desc.MAC;
            return dataIntern;
        }

        /// <summary>
        /// For IPv6 only the address is copied; every other internal IPv6 field keeps its internal
        /// value.
        /// </summary>
        private void MergeIpConfig(ConfigIpV6 ipIntern, ConfigIpV6 ipExtern)
        {
            ipIntern.Address = ipExtern.Address;
        }

        private void MergeIpConfig(ConfigIpV4 ipIntern, ConfigIpV4 ipExtern)
        {
            if (ipIntern == null || ipExtern == null)
            {
                return;
            }

            ipIntern.Address = ipExtern.Address;
            ipIntern.Netmask = ipExtern.Netmask;
            ipIntern.Gateway = ipExtern.Gateway;

            // Example: internal DNS "a","b" and external DNS "b","" give internal DnsSrv1 "" and
            // DnsSrv2 still "b". In every other case both servers are copied from the external
            // side.
            if (ipIntern.DnsSrv2 == ipExtern.DnsSrv1 && String.IsNullOrEmpty(ipExtern.DnsSrv2))
            {
                ipIntern.DnsSrv1 = ipExtern.DnsSrv2;
            }
            else
            {
                ipIntern.DnsSrv1 = ipExtern.DnsSrv1;
                ipIntern.DnsSrv2 = ipExtern.DnsSrv2;
            }
        }

        protected override void SetInternalData(NetworkConfig newData, NetworkConfig oldData)
        {
            // Writes newData unchanged; oldData is not used.
            _InternalNetworkDataBackend.SaveData(newData);
        }

        protected override void SetExternalData(NetworkConfig newData, NetworkConfig oldData)
        {

            // The flags compare with object.Equals, so what counts as a change depends on how
            // these model types define equality. Two nulls are equal, and a null against a
            // non-null counts as a change.
            bool ipv4Changed = !Equals(oldData?.IpV4, newData?.IpV4);
            bool ipv6Changed = !Equals(oldData?.IpV6, newData?.IpV6);
            bool hostNameChanged = !Equals(oldData?.Desc?.Hostname, newData?.Desc?.Hostname);
            bool eapChanged = !Equals(oldData?.Eap, newData?.Eap);

            // SNMP-Agent restart must be called if hostname or ip changes
            bool snmpLocationChanged = !Equals(oldData?.Desc?.Location, newData?.Desc?.Location);

            // The store is listed once and the result is shared by both thumbprint checks.
            var certificates = _certStore.List();

            // The root thumbprint must name a certificate without a private key. On failure the
            // whole Eap block reverts to the old one, dropping any other EAP edits. The flags
            // above were computed before this, so eapChanged keeps its earlier value.
            if (!ValidateCertificate(newData.Eap.RootCertThumbprint, certificates, false))
            {
                newData.Eap = oldData.Eap;
                _log.Information("Can not use a client cert as a root certificate.");
            }

            // Runs after the root check, so it sees the possibly reverted Eap block; the client
            // thumbprint must name a certificate that has a private key.
            if (!ValidateCertificate(newData.Eap.ClientCertThumbprint, certificates, true))
            {
                newData.Eap = oldData.Eap;
                _log.Information("Can not use a root certificate as a client certificate.");
            }

            // A change to the SNMP location alone saves nothing here, but it still triggers the
            // snmpd restart below.
            if (ipv4Changed || ipv6Changed || hostNameChanged || eapChanged)
            {
                _log.Information("Will save network settings now");
                _log.Information(new {ipv4Changed, ipv6Changed, hostNameChanged, eapChanged });
                _externalNetworkDataBackend.SaveData(newData);
            }

            _log.Information("Checking to see if network must be restarted");

            if (ipv4Changed || ipv6Changed || hostNameChanged)
            {
                _log.Information("Going to restart the network now");
                // Wait() blocks until the restart task finishes, so the SNMP restarts below run
                // only after it.
                DebianService.RestartNetwork(_host.Shell, _settings, _log).Wait();
                _log.Information("Done restarting the network now");
            }

            if (hostNameChanged || snmpLocationChanged)
            {
                _log.Information("Going to restart snmpd now");
                _snmpAgent?.TryRestartDaemon();
            }

            // On an IPv4 change the restart is called again with any exception discarded. If the
            // hostname also changed, the daemon is restarted twice.
            if (ipv4Changed)
            {
                try
                {
                    _snmpAgent.TryRestartDaemon();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// A blank thumbprint returns true, meaning no certificate is selected. Otherwise it must
        /// match a Fingerprint with case-sensitive string Equals, and the certificate's
        /// HasPrivateKey must equal shouldHaveKey. More than one match makes SingleOrDefault throw.
        /// No match logs CertificateNotFound and returns false.
        /// </summary>
        private bool ValidateCertificate(string Thumbprint, IEnumerable<ICertificate> certificates, bool shouldHaveKey)
        {
            if (String.IsNullOrWhiteSpace(Thumbprint))
            {
                return true;
            }

            var cert = certificates.SingleOrDefault(c => c.Fingerprint.Equals(Thumbprint));

            if (cert != null)
            {
                return shouldHaveKey == cert.HasPrivateKey;
            }

            _log.Information(Transport.Translation.TranslationKey.CertificateNotFound);
            return false;
        }

        public enum L
        {
            SetExternalData = 0,
        }
    }
}
