/*
 * Manages network settings by combining the stored internal config with the live external one. On
 * read, the external hostname, addresses, DNS and MAC overwrite the internal copy. On write, the
 * internal backend simply saves. The external write first checks the EAP certificate thumbprints
 * against the certificate store, then saves only if something relevant changed. IP or hostname
 * changes restart networking, and an IPv4 change also tries to restart the SNMP daemon.
 */
using System.Linq;
using System.Collections.Generic;
using DalroTo.BriteLio.Transport.Models.Network;
using DalroTo.BriteLio.Transport.Translation;
using System;
using L = DalroTo.BriteLio.Config.Data.Manager.NetworkDataManager.L;
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Common.Certificates;

namespace DalroTo.BriteLio.Config.Data.Manager
{
    public class NetworkDataManager : DataManagerBase<NetworkConfig>,
        INetworkDataManager
    {
        private readonly Backend.Network.IInternNetworkDataBackend _internNetworkDataBackend;
        private readonly Backend.IExternDataBackend<NetworkConfig> _externNetworkDataBackend;
        private readonly Hosting.IHost _host;
        private readonly ICertificateStore _certStore;
        private readonly ILogHandler _log;
        private readonly ISnmpAgentManager _snmpAgent;

        public NetworkDataManager(ILogService logService
            , Hosting.IHost host
            , Backend.Network.IInternNetworkDataBackend internNetworkDataBackend
            , Backend.Network.IExternNetworkDataBackend externNetworkDataBackend
            , ICertificateStore certStore
            , Backend.ezeep.INetworkEzeepBackend ezeep
            , ISnmpAgentManager snmpAgent
        )
        {
            this._log = logService.GetHandler<NetworkDataManager>(this);
            _host = host;
            _internNetworkDataBackend = internNetworkDataBackend;
            _externNetworkDataBackend = externNetworkDataBackend;
            _certStore = certStore;
            _snmpAgent = snmpAgent;
        }


        protected override NetworkConfig GetInternData()
        {
            return _internNetworkDataBackend.LoadData();
        }
        protected override NetworkConfig GetExternData()
        {
            return _externNetworkDataBackend.LoadData();
        }


        protected override NetworkConfig GetMergedData(NetworkConfig dataIntern, NetworkConfig dataExtern)
        {
            // The external hostname wins when present. dataIntern.Desc must be non-null, or this
            // line throws.
            dataIntern.Desc.Hostname = dataExtern.Desc?.Hostname ?? dataIntern.Desc.Hostname;
            // A missing internal IPv4 block is taken whole from the external side. Otherwise only
            // Suffix and the address fields are copied in.
            if (dataIntern.IpV4 == null)
                dataIntern.IpV4 = dataExtern.IpV4;
            else if (dataExtern.IpV4 != null)
            {
                dataIntern.IpV4.Suffix = dataExtern.IpV4.Suffix;
                MergeIpConfig(dataIntern.IpV4, dataExtern.IpV4);
            }
            if (dataIntern.IpV6 == null)
                dataIntern.IpV6 = dataExtern.IpV6;
            else if (dataExtern.IpV6 != null)
                MergeIpConfig(dataIntern.IpV6, dataExtern.IpV6);
            // The MAC comes from the live side whenever it has a description.
            if (dataExtern.Desc != null)
                dataIntern.Desc.MAC = dataExtern.Desc.MAC;
            return dataIntern;
        }

        /// <summary>
        /// Only the IPv6 address is copied; the other internal IPv6 fields are kept.
        /// </summary>
        private void MergeIpConfig(ConfigIpV6 ipIntern, ConfigIpV6 ipExtern)
        {
            ipIntern.Address = ipExtern.Address;
        }
        private void MergeIpConfig(ConfigIpV4 ipIntern, ConfigIpV4 ipExtern)
        {
            if (ipIntern == null || ipExtern == null)
                return;
            ipIntern.Address = ipExtern.Address;
            ipIntern.Netmask = ipExtern.Netmask;
            ipIntern.Gateway = ipExtern.Gateway;
            // DNS special case: if the internal second server equals the external first and the
            // external second is empty, the internal first takes that empty value and the internal
            // second is kept. Example: internal (A, B) with external (B, empty) gives internal
            // (empty, B). Every other case copies both servers.
            if (ipIntern.DnsSrv2 == ipExtern.DnsSrv1)
            {
                if (string.IsNullOrEmpty(ipExtern.DnsSrv2))
                {
                    ipIntern.DnsSrv1 = ipExtern.DnsSrv2;
                    return;
                }
            }
            ipIntern.DnsSrv1 = ipExtern.DnsSrv1;
            ipIntern.DnsSrv2 = ipExtern.DnsSrv2;
        }
        protected override void SetInternData(NetworkConfig newdata, NetworkConfig olddata)
        {
            _internNetworkDataBackend.SaveData(newdata);
        }
        protected override void SetExternData(NetworkConfig newdata, NetworkConfig olddata)
        {
            // The store is listed once and reused for both certificate checks.
            var certs = this._certStore.List();
            // The root thumbprint must match a certificate with no private key. On failure the
            // whole EAP block reverts to the old one and the problem is only logged, not thrown.
            if (!ValidateCertificate(newdata.Eap.RootCertThumbprint, certs, false))
            {
                newdata.Eap = olddata.Eap;
                this._log.Write(L.SetExternData, "Can not use a client cert as root certificate.");
            }
            // The client check runs on the possibly reverted EAP block and needs a certificate
            // that has a private key.
            if (!ValidateCertificate(newdata.Eap.ClientCertThumbprint, certs, true))
            {
                newdata.Eap = olddata.Eap;
                this._log.Write(L.SetExternData, "can not use a root certificate as client certificate.");
            }
            // object.Equals uses each type's Equals override. Without one it compares references,
            // so any new instance counts as a change.
            bool newIp = (!object.Equals(olddata?.IpV4, newdata?.IpV4));
            bool newIpV6 = (!object.Equals(olddata?.IpV6, newdata?.IpV6));
            bool newName = (!object.Equals(olddata?.Desc?.Hostname, newdata?.Desc?.Hostname));
            bool eapChanged = !object.Equals(olddata?.Eap, newdata?.Eap);
            // The external save happens only if IPv4, IPv6, hostname or EAP changed.
            if (newIp | newIpV6 | newName | eapChanged)
            {
                _log.Write(L.SetExternData, "save Network settings ");
                _log.Write(L.SetExternData, new
                {
                    NewIp = newIp,
                    NewIpV6 = newIpV6,
                    NewName = newName,
                    NewEap = eapChanged
                });
                _externNetworkDataBackend.SaveData(newdata);
            }
            // Changes to EAP alone are saved without a network restart.
            if (newIp | newIpV6 | newName)
                _host.RestartNetwork();
            // Only IPv4 changes trigger the SNMP restart; IPv6 or hostname changes do not.
            if (newIp)
            {
                try
                {
                    _snmpAgent.TryRestartDaemon(); 
                }
                catch(Exception)
                {
                    // if we fail here, we just can't restart the SNMP daemon
                    // => no need to error out here
                }
            }
        }
        /// <summary>
        /// A blank thumbprint passes. A matching certificate passes only if having a private key
        /// equals shouldHaveKey. No match logs InvalidFingerprint and fails. Matching is ordinal
        /// and case-sensitive, and SingleOrDefault throws if two certificates share a fingerprint.
        /// </summary>
        private bool ValidateCertificate(string Thumbprint, IEnumerable<ICertificate> certificates, bool shouldHaveKey)
        {
            if (string.IsNullOrWhiteSpace(Thumbprint))
                return true;
            var certificate = certificates.SingleOrDefault(c => c.Fingerprint.Equals(Thumbprint));
            if (certificate != null)
            {
                return shouldHaveKey == certificate.HasPrivateKey;
            }
            else
            {
                this._log.Write(L.SetExternData, TranslationKey.InvalidFingerprint);
                return false;
            }
        }

        public enum L
        {
            SetExternData
        }
    }
}
