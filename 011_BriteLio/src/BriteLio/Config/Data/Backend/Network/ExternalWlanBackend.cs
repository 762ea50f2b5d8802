/*
 * Applies a WlanConfig to the device's Wlan hardware through IWlan. SetData first brings the radio
 * state in line with the config, then stops if the radio is off or neither SSID nor BSSID is set.
 * Otherwise Connect rescans, checks whether the SSID is visible, and either adds a profile or
 * connects directly. Failure statuses become ValidationExceptions carrying message keys. GetData
 * returns null, and the remaining public methods forward to IWlan; ApEnable uses the host name as
 * the access point SSID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading;
using BriteLio.Config.Data.Manager;
using BriteLio.Config.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Transport.Models.Network;

namespace BriteLio.Config.Data.Backend.Network
{
    public class ExternalWlanBackend : DataBackendBase<WlanConfig>, IExternalWlanBackend
    {
        private readonly IWlan _wlan;

        private readonly IHost _host;

        private readonly ILogHandler _logHandler;

        public ExternalWlanBackend(IWlan wlan, IHost host, ILogService logService)
        {
            if (logService == null)
            {
                throw new ArgumentNullException(nameof(logService));
            }

            _wlan = wlan ?? throw new ArgumentNullException(nameof(wlan));
            _host = host ?? throw new ArgumentNullException(nameof(host));
            _logHandler = logService.GetHandler<ExternalWlanBackend>(this);
        }

        protected override WlanConfig GetData()
        {
            // The current Wlan state is never read back from the hardware, so this backend only
            // supplies writes.
            return null;
        }

        protected override void SetData(WlanConfig wlanConfig)
        {
            // Ensure the current Wlan radio status is in agreement with the Wlan config
            if (_wlan.RadioIsEnabled() != wlanConfig.RadioEnabled)
            {
                // In the Wlan implementation, turning the radio off also takes down and deletes
                // the access point and client profiles before the radio is switched.
                RadioEnabled(wlanConfig.RadioEnabled);
            }

            if (!wlanConfig.RadioEnabled)
            {
                _logHandler.Information("Wlan radio is OFF. Skipping Wlan network connection attempt.");
                return;
            }

            // A config is rejected only when both identifiers are blank; a BSSID alone is enough
            // to continue.
            if (string.IsNullOrWhiteSpace(wlanConfig.SSID) && string.IsNullOrWhiteSpace(wlanConfig.BSSID))
            {
                _logHandler.Error(new
                {
                    LogMessage = "Failed to connect to Wlan network",
                    Error = "SSID and BSSID are both empty",
                    ssid = wlanConfig.SSID,
                    bssid = wlanConfig.BSSID
                });
                return;
            }

            Connect(wlanConfig);
        }

        /// <summary>
        /// Retries the Wlan rescan up to 10 times, one second apart.
        /// Gives up silently after the last failed attempt.
        /// </summary>
        private void RescanUntilNetworkUp()
        {
            // Stops at the first rescan that does not throw. Ten WlanException failures add up to
            // about 10 seconds of sleep, after which Connect carries on anyway. Exceptions of
            // other types are not caught here.
            for (var attempt = 0; attempt < 10; attempt++)
            {
                try
                {
                    _wlan.Rescan();
                }
                catch (WlanException)
                {
                    _logHandler.Debug("Will retry Wlan rescan in 1 second...");
                    Thread.Sleep(1000);
                    continue;
                }

                break;
            }
        }

        private void Connect(WlanConfig wlanConfig)
        {
            RescanUntilNetworkUp();

            // Both branches below overwrite this value, so Error is only a default.
            var status = WlanConnectStatus.Error;
            // Passes false so the list is read without a second rescan right after the one above.
            // Only the SSID is compared, so a config identified by BSSID alone counts as not in
            // range.
            var network_in_range = _wlan.List(false).Any(w => w.SSID == wlanConfig.SSID);
            _logHandler.Information($"{wlanConfig.SSID} is in range: {network_in_range}");

            // The profile path is used for manual connects and for networks not currently visible.
            // AddProfile activates the profile only if the network is hidden or in range, so an
            // out-of-range, non-hidden network is just saved.
            if (wlanConfig.IsManualConnect || !network_in_range)
            {
                _logHandler.Information("running add profile");
                status = _wlan.AddProfile(wlanConfig, network_in_range);
            }
            else
            {
                _logHandler.Information("running connect");
                // Only a null SSID falls back to the BSSID; an empty or whitespace SSID is passed
                // through as is.
                var ssidOrBssid = wlanConfig.SSID ?? wlanConfig.BSSID;
                status = _wlan.Connect(ssidOrBssid, wlanConfig.Password, wlanConfig.IsHiddenNetwork);
            }

            if (status == WlanConnectStatus.WrongPassword)
            {
                _logHandler.Error(new
                {
                    LogMessage = "Failed to connect to Wlan network",
                    Error = "Wrong password",
                    ssid = wlanConfig.SSID,
                    bssid = wlanConfig.BSSID
                });
                throw new ValidationException("WLAN_ERROR_WRONG_PASSWORD");
            }

            // A hidden network that is not in range does not raise an error: after the pause
            // below, the method returns normally.
            if (status == WlanConnectStatus.NotInRange)
            {
                if (!wlanConfig.IsHiddenNetwork)
                {
                    _logHandler.Error(new
                    {
                        LogMessage = "Failed to connect to Wlan network",
                        Error = "not in range",
                        ssid = wlanConfig.SSID,
                        bssid = wlanConfig.BSSID
                    });
                    throw new ValidationException("WLAN_ERROR_NETWORK_NOT_FOUND");
                }
                else
                {
                    _logHandler.Debug(new
                    {
                        LogMessage = "Hidden network not in range.",
                        Error = "retry in 0.5 seconds",
                        ssid = wlanConfig.SSID,
                        bssid = wlanConfig.BSSID
                    });
                    // If this is a hidden network lets wait a bit, because it takes a while for a hidden network to show up after rescan.
                    Thread.Sleep(500);
                }
            }

            // An Error status is reported with the same message key as a wrong password.
            if (status == WlanConnectStatus.Error)
            {
                _logHandler.Error(new
                {
                    LogMessage = "Failed to connect to Wlan network",
                    Error = "Could not create the profile",
                    ssid = wlanConfig.SSID,
                    bssid = wlanConfig.BSSID
                });
                throw new ValidationException("WLAN_ERROR_WRONG_PASSWORD");
            }
        }

        public void RadioEnabled(bool enabled)
        {
            _wlan.RadioEnabled(enabled);
        }

        public void ApEnable()
        {
            _logHandler.Information("Enabling Wlan access point.");
            // The access point is named after the host and uses the shared default password from
            // SecurityDataManager.
            _wlan.ApEnable(_host.GetHostname(), SecurityDataManager.DefaultPassword);
        }

        public void ApDisable()
        {
            _logHandler.Information("Disabling Wlan access point.");
            _wlan.ApDisable();
        }

        public bool HasWiFiOrEthernetNetworkConnection()
        {
            return _wlan.HasWiFiOrEthernetNetworkConnection();
        }

        public int CountClientsConnectedToAccessPoint()
        {
            return _wlan.CountClientsConnectedToAccessPoint();
        }

        public IEnumerable<WlanNetwork> List()
        {
            // Uses IWlan's default for the rescan flag; in Wlan that default is true, so each call
            // triggers a fresh scan.
            return _wlan.List();
        }

        public void Disconnect()
        {
            _wlan.Disconnect();
        }
    }
}
