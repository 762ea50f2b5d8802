/*
 * WLAN config backend that also switches the radio and the access point, lists networks and
 * disconnects. It also counts access point clients and reports whether a WiFi or Ethernet
 * connection exists.
 */
using System.Collections.Generic;
using BriteLio.Transport.Models.Network;

namespace BriteLio.Config.Data.Backend.Network
{
    public interface IExternalWlanBackend : IExternalDataBackend<WlanConfig>
    {
        void RadioEnabled(bool enabled);
        void ApEnable();
        void ApDisable();
        bool HasWiFiOrEthernetNetworkConnection();
        int CountClientsConnectedToAccessPoint();
        IEnumerable<WlanNetwork> List();
        void Disconnect();
    }
}
