/*
 * Controls the Wlan radio, client connection and access point by running nmcli, iw and a helper
 * script through IShell, then parsing their text output. The client and access point are fixed
 * NetworkManager profiles named by constants, so they can be found, taken down and deleted by
 * name. Connect and AddProfile delete the client profile before recreating it. Most commands go
 * through ThrowOnFailure, which logs and throws WlanException on a non-zero exit. Connect and
 * AddProfile instead map certain exit codes and error texts to WlanConnectStatus values, and
 * "unknown connection" results count as success where a profile may be absent. Passwords are also
 * passed to the shell in a separate sensitive-argument array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using BriteLio.Common.Extensions;
using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Transport.Models.Network;

namespace BriteLio.Config.Data.Backend.Network
{
    public class Wlan : IWlan
    {
        /// <summary>
        /// NetworkManager profile name for the access point; ApDisable and ApIsEnabled look it up
        /// by this id.
        /// </summary>
        public const string NetworkManagerAccessPointConnectionId = "ap";

        /// <summary>
        /// NetworkManager profile name for the client connection. Connect and AddProfile create it,
        /// and Disconnect and IsConnected look it up.
        /// </summary>
        public const string NetworkManagerClientConnectionId = "wlan";

        /// <summary>
        /// Interface queried by iw to count associated access point clients.
        /// </summary>
        public const string WlanAccessPointDeviceName = "wlan9";

        /// <summary>
        /// Client interface used for rescan, list, connect and profile creation. It is also one of
        /// the two devices that count as connected in HasWiFiOrEthernetNetworkConnection.
        /// </summary>
        public const string WlanClientDeviceName = "wlan0";

        private const string EthernetDeviceName = "eth0";

        private readonly ILogHandler _log;
        private readonly IShell _shell;

        public Wlan(ILogService logService, IShell shell)
        {
            if (logService == null)
            {
                throw new ArgumentNullException(nameof(logService));
            }

            if (shell == null)
            {
                throw new ArgumentNullException(nameof(shell));
            }

            _log = logService.GetHandler<Wlan>(this);
            _shell = shell;
        }

        public void RadioEnabled(bool enabled)
        {
            // The access point and client profile are torn down before the radio is switched off,
            // while their profiles can still be taken down normally.
            if (!enabled)
            {
                // Disable the AP and Wlan connection, if the radio is off.
                ApDisable();
                Disconnect();
            }

            // Toggle the Wlan radio (if required)
            if (RadioIsEnabled() != enabled)
            {
                var result = _shell.RunCommand("nmcli", "radio", "wifi", enabled ? "on" : "off");
                ThrowOnFailure(result);
            }
        }

        public bool RadioIsEnabled()
        {
            // The command prints exactly "enabled" or "disabled" after trimming; any other text
            // throws rather than guessing a state.
            var result = _shell.RunCommand("nmcli", "radio", "wifi");
            ThrowOnFailure(result);

            var output = result.Output.Trim();
            if (output == "enabled")
            {
                return true;
            }

            if (output == "disabled")
            {
                return false;
            }

            throw new WlanException("Unexpected 'nmcli' output: '" + output + "'");
        }

        public void ApEnable(string ssid, string password)
        {
            if (string.IsNullOrWhiteSpace(ssid))
            {
                throw new ArgumentException("ssid must not be empty or whitespace!");
            }

            if (string.IsNullOrWhiteSpace(password))
            {
                throw new ArgumentException("password must not be empty or whitespace!");
            }

            // The helper script builds the access point from the SSID and password. The password
            // also goes in the third argument as a sensitive value.
            var result = _shell.RunCommand("/lib/mibeza/wifi_helper.sh", new[] { "--ap", ssid, password }, new[] { password });
            ThrowOnFailure(result);
        }

        public void ApDisable()
        {
            // Down is skipped when the profile is not active, and delete accepts an unknown
            // connection, so calling this without an access point does not throw.
            NetworkManagerConnectionDown(NetworkManagerAccessPointConnectionId);
            NetworkManagerConnectionDelete(NetworkManagerAccessPointConnectionId);
        }

        public bool ApIsEnabled()
        {
            return NetworkManagerConnectionIsActive(NetworkManagerAccessPointConnectionId);
        }

        public int CountClientsConnectedToAccessPoint()
        {
            var result = _shell.RunCommand("iw", "dev", WlanAccessPointDeviceName, "station", "dump");
            ThrowOnFailure(result);

            // iw prints one block per associated client, each starting with "Station ". Two blocks
            // give 2, and empty output gives 0 because the split drops empty entries.
            var numConnectedClients = result.Output.Trim().Split('\n', StringSplitOptions.RemoveEmptyEntries).Count(line => line.StartsWith("Station "));
            return numConnectedClients;
        }

        public void Rescan()
        {
            var result = _shell.RunCommand("nmcli", "device", "wifi", "rescan", "ifname", WlanClientDeviceName);
            ThrowOnFailure(result);
        }

        public WlanNetwork[] List(bool rescan = true)
        {
            // Terse, escaped output separates fields with ':' and writes colons inside values as
            // "\:". The SSID is requested as hex so that any bytes survive. The eight fields must
            // match the column count ConvertLineToNetwork checks.
            var result = _shell.RunCommand("nmcli",
                "--terse",
                "--escape", "yes",
                "--fields", "SSID-HEX,BSSID,SIGNAL,FREQ,CHAN,RATE,SECURITY,IN-USE",
                "device",
                "wifi",
                "list",
                "--rescan",
                rescan ? "yes" : "no",
                "ifname",
                WlanClientDeviceName);

            ThrowOnFailure(result);

            // Blank lines are dropped, lines that fail to parse come back as null and are filtered
            // out, and the result is ordered strongest signal first.
            var networks = result.Output.Trim()
                .Split('\n', StringSplitOptions.None)
                .Where(str => !string.IsNullOrWhiteSpace(str))
                .Select(ConvertLineToNetwork)
                .Where(wlan => wlan != null)
                .OrderByDescending(wlan => wlan.SignalPercent)
                .ToArray();

            return networks;
        }

        public WlanNetwork ConvertLineToNetwork(string line)
        {
            // Splits only on colons not preceded by a backslash. For example,
            // "<hex>:AA\:BB\:CC\:DD\:EE\:FF:70:2437 MHz:6:130 Mbit/s:WPA2:*" gives 8 columns with
            // the BSSID still in one piece.
            var cols = Regex.Split(line.Trim(), @"(?<!\\):");

            // Some routers emits weird data - missing field separator.
            // Let's ignore those networks, as we can not determine how to parse with any certainty.
            if (cols.Length != 8)
            {
                _log.Error($"Unexpected 'nmcli' output: Wrong number of columns: {cols.Length} in '{line}'");
                return null;
            }

            var wlan = new WlanNetwork();

            // Removes the escaping so the BSSID reads as AA:BB:CC:DD:EE:FF.
            wlan.BSSID = cols[1].Replace("\\:", ":");

            try
            {
                // Any exception while turning the hex column into a string drops the whole
                // network, not just its SSID.
                wlan.SSID = Encoding.UTF8.GetString(cols[0].FromHexToBytes());
            }
            catch
            {
                _log.Warning("An SSID that is not ASCII nor UTF-8 was found. BSSID is " + wlan.BSSID + ". Ignoring.");
                return null;
            }

            wlan.SignalPercent = cols[2].ToIntOrZero(_log);
            wlan.Frequency = cols[3];
            wlan.Channel = cols[4].ToIntOrZero(_log);
            wlan.Rate = cols[5];
            wlan.Security = WlanSecurityConverter.Convert(cols[6], _log);
            // nmcli marks the network currently in use with "*" in the IN-USE column; any other
            // value means not connected.
            wlan.Connected = cols[7].Trim() == "*";

            if (wlan.Connected)
            {
                _log.Debug($"Connected to SSID '{wlan.SSID}'");
            }

            return wlan;
        }

        /// <summary>
        /// Connects to a Wlan Access Point.
        /// https://developer.gnome.org/NetworkManager/stable/nmcli.html (look for "device wifi connect")
        ///
        ///     Connect a Wi-Fi device to a network. It can be used to activate an existing or a new connection to a Wi-Fi network. Usage:
        ///
        ///           nmcli device wifi connect (-h| --help)
        ///                                     (<SSID>| <BSSID>)
        ///                                     [password <password>]
        ///                                     [wep-key-type { key | phrase }]
        ///                                     [ifname <ifname>]
        ///                                     [ bssid <BSSID>]
        ///                                     [name <name>]
        ///                                     [private { yes | no }]
        ///                                     [hidden { yes | no}]
        ///
        ///              <SSID>_|_<BSSID>
        ///            SSID of the Wi-Fi network to which you want to connect. Otherwise, BSSID (MAC address) of the AP can be used as well.
        ///
        ///          password <password>
        ///            Password required to connect to the Wi-Fi network.
        ///
        ///          wep-key-type key | phrase
        ///            Connect to a Wi-Fi network using 802.11 Open System with WEP encryption. Specify the type of WEP key if the WEP is used. key (the default) is a hexadecimal string of length 40-bits/10-digit or 104-bits/26-digit, or an ASCII-string of length 5 or 13, phrase is an ASCII-string of length 0-58 that will be hashed to make a WEP key.
        ///
        ///          ifname
        ///            The interface to use.
        ///
        ///          bssid <BSSID>
        ///            BSSID of the Wi-Fi network.
        ///
        ///          name <name>
        ///            Set name of the connection profile. If no name is provided, the connection profile name is generated automatically in the format 'connection-<num>' or '<SSID>' for new profiles.
        ///
        ///          private yes | no
        ///             If 'yes', connection profile will be created with "all-users connection" unticked, meaning that the new connection profile will be private. Otherwise, the connection profile will be accessible to all users in the system. The default value is 'no'.
        ///
        ///          hidden yes | no
        ///             If 'yes', networkmanager will be able to connect to non broadcasting network.
        ///
        /// </summary>
        /// <param name="ssidOrBssid">The Wlan SSID or BSSID</param>
        /// <param name="password">The Wlan password</param>
        /// <returns>
        /// The Connect status.
        /// </returns>
        public WlanConnectStatus Connect(string ssidOrBssid, string password, bool isHiddenNetwork)
        {
            if (string.IsNullOrWhiteSpace(ssidOrBssid))
            {
                throw new ArgumentException("ssidOrBssid must not be empty or whitespace!");
            }

            // Removes any earlier client profile so the "name" argument below creates a new
            // profile under the fixed id; a missing profile is accepted.
            NetworkManagerConnectionDelete(NetworkManagerClientConnectionId);

            var command = new List<string>()
            {
                "device",
                "wifi",
                "connect",
                ssidOrBssid,
                "ifname",
                WlanClientDeviceName,
                "name",
                NetworkManagerClientConnectionId
            };

            // Hidden networks need this flag so NetworkManager will try an SSID that is not being
            // broadcast.
            if (isHiddenNetwork)
            {
                command.AddRange(new[] { "hidden", "yes" });
            }

            ShellResult result;
            if (password == null)
            {
                result = _shell.RunCommand("nmcli", command.ToArray());
            }
            else
            {
                // Index 4 is right after the SSID or BSSID, giving for example "device wifi
                // connect MyNet password secret ifname wlan0 name wlan hidden yes". Only null
                // skips this, so an empty password is still inserted.
                command.InsertRange(4, new[] { "password", password });
                result = _shell.RunCommand("nmcli", command.ToArray(), new[] { password });
            }

            if (result.ExitCode == 0)
            {
                return WlanConnectStatus.Ok;
            }

            // Exit code 10, or exit code 4 with exactly this trimmed message, means not found.
            // Exit code 4 with any other message falls through to the exception below.
            if (result.ExitCode == 10 ||
                (result.ExitCode == 4 && result.Errors.Trim() == "Error: Connection activation failed: The Wi-Fi network could not be found."))
            {
                return WlanConnectStatus.NotInRange;
            }

            // && binds tighter than ||, so this matches exit 1 with the invalid-psk message or
            // exit 4 with the missing-secrets message. Both are treated as a wrong password.
            if (result.ExitCode == 1 && result.Errors.Trim() == "Error: 802-11-wireless-security.psk: property is invalid." // Router s Invalid Password error
                || (result.ExitCode == 4 && result.Errors.Trim() == "Error: Connection activation failed: Secrets were required, but not provided."))
            {
                return WlanConnectStatus.WrongPassword;

            }

            // Every outcome not mapped to a status ends here, so callers get a WlanException
            // instead of an Error status.
            _log.Error(new
            {
                ErrorCode = "ShellCommandFailed",
                Exception = result,
                ErrorMessage = result.Errors
            });
            throw new WlanException("Command 'nmcli' returned an error!");
        }

        public void Disconnect()
        {
            // Same down-then-delete order as ApDisable, so it is harmless when no client profile
            // exists.
            NetworkManagerConnectionDown(NetworkManagerClientConnectionId);
            NetworkManagerConnectionDelete(NetworkManagerClientConnectionId);
        }

        public bool IsConnected()
        {
            return NetworkManagerConnectionIsActive(NetworkManagerClientConnectionId);
        }

        private void NetworkManagerConnectionDown(string connectionName)
        {
            if (string.IsNullOrWhiteSpace(connectionName))
            {
                throw new ArgumentException("connectionName must not be empty or whitespace!");
            }

            if (NetworkManagerConnectionIsActive(connectionName))
            {
                var result = _shell.RunCommand("nmcli", "connection", "down", "id", connectionName);
                // Exit code 10 from "down" is accepted along with 0; any other non-zero code
                // throws.
                if (result.ExitCode != 0 && result.ExitCode != 10)
                {
                    ThrowShellException(result);
                }
            }
        }

        private bool NetworkManagerConnectionIsActive(string connectionName)
        {
            if (string.IsNullOrWhiteSpace(connectionName))
            {
                throw new ArgumentException("connectionName must not be empty or whitespace!");
            }

            // With these fields nmcli prints one line such as "GENERAL.STATE:  activated".
            var result = _shell.RunCommand("nmcli", "--fields", "GENERAL.STATE", "connection", "show", "id", connectionName);

            if (result.ExitCode == 0)
            {
                var output = result.Output?.Trim();
                if (string.IsNullOrEmpty(output))
                {
                    return false;
                }

                // Whitespace runs are collapsed so the line splits into a label and a state.
                // "GENERAL.STATE: activated" gives true, "activating" gives false, and a state
                // with more words gives more than two tokens and throws.
                var tokens = Regex.Replace(output, @"\s+", " ").Split(' ');
                if (tokens.Length != 2)
                {
                    throw new WlanException("Unexpected 'nmcli' output!");
                }

                var status = tokens[1];
                return status == "activated";
            }

            // Exit code 10 means NetworkManager has no profile with this id, which counts as
            // inactive.
            if (result.ExitCode == 10) // Unknown connection
            {
                return false;
            }

            ThrowShellException(result);
            // ThrowShellException always throws, so this return only satisfies the bool return
            // type.
            return false;
        }

        public void NetworkManagerConnectionDelete(string connectionName)
        {
            if (string.IsNullOrWhiteSpace(connectionName))
            {
                throw new ArgumentException("connectionName must not be empty or whitespace!");
            }

            var result = _shell.RunCommand("nmcli", "connection", "delete", "id", connectionName);
            if (result.ExitCode != 0)
            {
                // The only non-zero result accepted is exit 10 with an "unknown connection"
                // message. That makes deleting an absent profile a no-op; every other failure
                // throws.
                if (result.ExitCode != 10 || !result.Errors.Trim().StartsWith("Error: unknown connection "))
                {
                    ThrowShellException(result);
                }
            }
        }

        /// <summary>
        /// Tries to add a Wlan profile.
        /// https://developer.gnome.org/NetworkManager/stable/nmcli.html (look for "connection add")
        /// </summary>
        public WlanConnectStatus AddProfile(WlanConfig config, bool inRange)
        {
            // Removes any earlier client profile before the new one is added under the same name.
            NetworkManagerConnectionDelete(NetworkManagerClientConnectionId);

            // No sensitive values are passed when the config has no password.
            var sensitiveArgs = string.IsNullOrWhiteSpace(config.Password) ? null : new[] { config.Password };
            var result = _shell.RunCommand("nmcli", BuildNmcliArgs(NetworkManagerClientConnectionId, config), sensitiveArgs);

            if (result.ExitCode != 0)
            {
                _log.Error($"Could not create a nmcli profile for '{config.SSID}' '{config.Security}'.");
                return WlanConnectStatus.Error;
            }

            // Activation runs only for hidden or in-range networks. Otherwise the successful add
            // result is still in place, so an out-of-range network returns Ok with the profile
            // saved but not activated.
            if (config.IsHiddenNetwork || inRange)
            {
                result = _shell.RunCommand("nmcli", "con", "up", NetworkManagerClientConnectionId);
            }

            if (result.ExitCode == 0)
            {
                return WlanConnectStatus.Ok;
            }

            // Substring matching is used here, unlike the exact comparisons in Connect. This check
            // runs before the exit-code-4 check because a missing-secrets error can come with exit
            // 4, which would otherwise be reported as NotInRange.
            if (result.Errors.Contains("Error: Connection activation failed: Secrets were required, but not provided"))
            {
                return WlanConnectStatus.WrongPassword;
            }

            // Any exit code 4 left at this point counts as not in range, whatever its message.
            if (result.ExitCode == 4 || result.Errors.Contains("Error: Connection activation failed: The Wi-Fi network could not be found"))
            {
                return WlanConnectStatus.NotInRange;
            }

            return WlanConnectStatus.Error;
        }

        /// <summary>
        /// Produces for example "connection add type wifi ifname wlan0 con-name wlan ssid MyNet"
        /// followed by the security arguments for the configured mode.
        /// </summary>
        public static string[] BuildNmcliArgs(string profileName, WlanConfig config)
        {
            return MapSecurity(new List<string>()
            {
                "connection",
                "add",
                "type",
                "wifi",
                "ifname",
                WlanClientDeviceName,
                "con-name",
                profileName,
                "ssid",
                config.SSID,
            }, config).ToArray();
        }

        private static IEnumerable<string> MapSecurity(IEnumerable<string> args, WlanConfig config)
        {
            // NONE uses WEP when a password is present, otherwise an open network. Enterprise, WPS
            // and Unknown throw NotSupportedException, which propagates out of AddProfile.
            switch (config.Security)
            {
                case WlanSecurity.NONE:
                    return AddWep(args, config);

                case WlanSecurity.OWE:
                    return AddOwe(args);

                case WlanSecurity.WPA3:
                    return AddSae(args, config);

                case WlanSecurity.WPA2:
                    return AddWpa(args, config);

                case WlanSecurity.Enterprise:
                    throw new NotSupportedException("Enterprise Wlan security is not supported.");
                case WlanSecurity.WPS:
                    throw new NotSupportedException("WPS Wlan security is not supported.");
                case WlanSecurity.Unknown:
                    throw new NotSupportedException("Unknown Wlan security is not supported.");
                default:
                    throw new ArgumentOutOfRangeException(nameof(config.Security));
            }
        }

        private static IEnumerable<string> AddWep(IEnumerable<string> args, WlanConfig config)
        {
            // With no password no security arguments are added, so the profile is an open network.
            if (string.IsNullOrWhiteSpace(config.Password))
            {
                return args;
            }

            // Source: https://developer.gnome.org/NetworkManager/stable/nmcli.html (look for "802-11-wireless-security")
            return args.Concat(new[]
                {
                    "wifi-sec.key-mgmt",
                    "none",
                    "wifi-sec.wep-key-type",
                    "key",
                    "wifi-sec.wep-key0",
                    config.Password
                });
        }

        private static IEnumerable<string> AddOwe(IEnumerable<string> args)
        {
            // Source: https://developer.gnome.org/NetworkManager/stable/nmcli.html (look for "802-11-wireless-security")
            return args.Concat(new[]
            {
                "wifi-sec.key-mgmt",
                "owe"
            });
        }
        private static IEnumerable<string> AddWpa(IEnumerable<string> args, WlanConfig config)
        {
            // WPA2 uses a pre-shared key with open authentication; the password goes in as the
            // psk.
            return args.Concat(new[]
            {
                "wifi-sec.key-mgmt",
                "wpa-psk",
                "wifi-sec.auth-alg",
                "open",
                "wifi-sec.psk",
                config.Password
            });
        }

        private static IEnumerable<string> AddSae(IEnumerable<string> args, WlanConfig config)
        {
            // WPA3 uses SAE key management, which still takes the password through the psk
            // property.
            return args.Concat(new[]
            {
                "wifi-sec.key-mgmt",
                "sae",
                "wifi-sec.psk",
                config.Password,
            });
        }

        public bool HasWiFiOrEthernetNetworkConnection()
        {
            // Terse output gives one "DEVICE:STATE" line per device, such as "wlan0:connected".
            var result = _shell.RunCommand("nmcli", "-t", "-f", "DEVICE,STATE", "device", "status");
            ThrowOnFailure(result);

            return IsWifiOrEthernetNetworkConnected(result.Output);
        }


        private static bool IsWifiOrEthernetNetworkConnected(string data)
        {
            if (string.IsNullOrWhiteSpace(data))
            {
                return false;
            }

            // For "eth0:unavailable\nwlan0:connected" the result is true because of wlan0.
            // Connected states on other devices, including the access point interface, never
            // count.
            var lines = data.Split('\n', StringSplitOptions.RemoveEmptyEntries);
            foreach (var line in lines)
            {
                var columns = line.Split(':');
                if (columns.Length >= 2)
                {
                    var deviceName = columns[0].Trim();
                    var status = columns[1].Trim();

                    // Any state beginning with "connected" is accepted, not only the exact word.
                    if (status.StartsWith("connected"))
                    {
                        if (deviceName == EthernetDeviceName || deviceName == WlanClientDeviceName)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        private void ThrowOnFailure(ShellResult result)
        {
            // Any non-zero exit code is a failure here; methods that need to tolerate specific
            // codes check them themselves.
            if (result.ExitCode != 0)
            {
                ThrowShellException(result);
            }
        }

        private void ThrowShellException(ShellResult result)
        {
            // The whole shell result is logged before throwing, so the error log keeps the exit
            // code and output the exception message lacks.
            _log.Error(new
            {
                ErrorCode = "ShellCommandFailed",
                Exception = result,
                ErrorMessage = result.Errors
            });
            throw new WlanException("Shell command returned an error!");
        }
    }
}
