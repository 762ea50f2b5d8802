using System.Collections.Generic;
using BriteLio.Transport.Models.Network;

namespace BriteLio.Config.Data.Backend.Network
{
    public interface IWlan
    {
        void RadioEnabled(bool enabled);
        bool RadioIsEnabled();
        void ApEnable(string ssid, string password);
        void ApDisable();
        bool ApIsEnabled();
        int CountClientsConnectedToAccessPoint();
        void Rescan();
        /// <summary>
        /// Rescans by default; pass false to list without starting a new scan.
        /// </summary>
        WlanNetwork[] List(bool rescan = true);
        /// <summary>
        /// Accepts an SSID or a BSSID. Hidden networks must be flagged, because they do not
        /// broadcast their SSID.
        /// </summary>
        WlanConnectStatus Connect(string ssidOrBssid, string password, bool isHiddenNetwork);
        void Disconnect();

        bool IsConnected();

        WlanConnectStatus AddProfile(WlanConfig config, bool inRange);


        /// <summary>
        /// Is the builtin OpenBOX access point getting an ip?
        /// Not, if are a eather an ethernet on eth0  or 
        /// at least one WiFi interface with an ip on wlan0 ... wlan5
        /// </summary>
        /// <returns></returns>
        bool HasWiFiOrEthernetNetworkConnection();
    }
}
