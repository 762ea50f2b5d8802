/*
 * Connection service settings: an active switch, server address, client id, key, port, interval,
 * pre-fork count and status. Address, ClientId, AuthKey and Port are also checked by the
 * RequiredWhenConSvcActive rule.
 */
using System;
using System.ComponentModel.DataAnnotations;
using DalroTo.BriteLio.Common.Attribute.Validation;
using DalroTo.BriteLio.Transport.ValidationRules;

namespace DalroTo.BriteLio.Transport.Models.Service
{
    public class DalroToConConfig : ModelBase
    {
        public bool IsActive { get; set; }

        /// <summary>
        /// Accepts a DNS name, an IPv4 host or an IPv6 host; a blank value passes this attribute.
        /// </summary>
        [HostName(AllowNullOrWhitespace = true, Types = new[] { UriHostNameType.Dns, UriHostNameType.IPv4, UriHostNameType.IPv6 })]
        [ValidateByRule(typeof(RequiredWhenConSvcActive))]
        public string Address { get; set; }

        [ValidateByRule(typeof(RequiredWhenConSvcActive))]
        public uint? ClientId { get; set; }

        [ValidateByRule(typeof(RequiredWhenConSvcActive))]
        public uint? AuthKey { get; set; }

        /// <summary>
        /// Defaults to 4001, one above DalroToDefConfig's default port 4000.
        /// </summary>
        [ConnectionServicePort]
        [ValidateByRule(typeof(RequiredWhenConSvcActive))]
        public ushort? Port { get; set; } = 4001;

        public uint? ConnectInterval { get; set; }
        /// <summary>
        /// Defaults to 2; no attribute limits it.
        /// </summary>
        public int CsPreFork { get; set; } = 2;
        public CsConnectionStatus ConnectionStatus{ get; set; }
    }
}
