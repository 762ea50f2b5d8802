/*
 * Holds one device's network settings as editable strings and checks them through data
 * annotations. Address and Netmask must be IPv4 text, while Gateway may be blank. Validate then
 * tests how the three values relate once they are parsed. Each broken rule yields a result whose
 * message is an error key, and its member names tell a bound form which fields to flag.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Net.Sockets;
using BriteLio.Common.Extensions;
using DalroTo.LorriVel.Attributes.Validation;

namespace DalroTo.LorriVel.Model
    {
    /// <summary>
    /// Attribute checks cover each field on its own, and Validate adds the rules that need several
    /// fields together.
    /// </summary>
    public class DeviceItemModel : IValidatableObject
        {
        public string Physical
            {
            get;
            set;
            }

        [IpAddress(AddressFamily = AddressFamily.InterNetwork, AllowNullOrWhitespace = false)]
        public string Address
            {
            get;
            set;
            }

        [IpAddress(AddressFamily = AddressFamily.InterNetwork, AllowNullOrWhitespace = false)]
        public string Netmask
            {
            get;
            set;
            }

        [IpAddress(AddressFamily = AddressFamily.InterNetwork, AllowNullOrWhitespace = true)]
        public string Gateway
            {
            get;
            set;
            }

        public string Hostname
            {
            get;
            set;
            }

        public bool IsReadOnly
            {
            get;
            set;
            }

        public string Version
            {
            get;
            set;
            }

        /// <summary>
        /// Runs as an iterator, so the checks execute only as the caller enumerates, and one object
        /// can yield several results. Nothing is checked while Address or Netmask is blank, because
        /// every rule below needs both.
        /// </summary>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
            {
            if (!string.IsNullOrWhiteSpace(Address) && !string.IsNullOrWhiteSpace(Netmask))
                {
                var a = Address.ParseOrDefault();
                var n = Netmask.ParseOrDefault();
                // Gateway may be blank, so it is parsed as well, but each gateway rule below first
                // tests it against null and is skipped when it is null.
                var g = Gateway.ParseOrDefault();

                if (a.IsBroadcastAddress(n))
                    yield return
                        new ValidationResult(
                            "ERROR_NETWORK_ADDRESS_IS_BROADCAST",
                            new[]
                                {
                        nameof(Address),
                                nameof(Netmask)
                                });

                if (a.IsNetworkAddress(n))
                    yield return
                        new ValidationResult(
                            "ERROR_NETWORK_ADDRESS_IS_NETWORK",
                            new[]
                                {
                        nameof(Address),
                                nameof(Netmask)
                                });

                // The gateway is tested with n, the device's own netmask, rather than with a mask
                // of its own.
                if ((g != null) && g.IsBroadcastAddress(n))
                    yield return
                        new ValidationResult(
                            "ERROR_NETWORK_GATEWAY_IS_BROADCAST",
                            new[]
                                {
                        nameof(Netmask),
                                nameof(Gateway)
                                });

                if ((g != null) && g.IsNetworkAddress(n))
                    yield return
                        new ValidationResult(
                            "ERROR_NETWORK_GATEWAY_IS_NETWORK",
                            new[]
                                {
                        nameof(Netmask),
                                nameof(Gateway)
                                });

                // An address equal to its gateway is reported against Address and Gateway only,
                // because the netmask plays no part in this comparison.
                if ((g != null) && a.Equals(g))
                    yield return
                        new ValidationResult(
                            "ERROR_NETWORK_ADDRESS_IS_GATEWAY",
                            new[]
                                {
                        nameof(Address),
                                nameof(Gateway)
                            });

                // The last rule names all three fields, since the subnet test depends on each of
                // them.
                if ((g != null) && !a.IsInSameSubnet(g, n))
                    yield return
                        new ValidationResult(
                            "ERROR_NETWORK_GATEWAY_IN_DIFFERENT_SUBNET",
                            new[]
                                {
                        nameof(Address),
                                nameof(Netmask),
                                nameof(Gateway)
                            });
            }
            }
        }
    }
