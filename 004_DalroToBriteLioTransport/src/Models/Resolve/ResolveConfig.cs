/*
 * Holds resolver settings: an active flag, nested resolver addresses checked through
 * ValidateObject, and an optional DNS suffix.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using DalroTo.BriteLio.Common.Attribute.Validation;
using DalroTo.BriteLio.Transport.Translation;

namespace DalroTo.BriteLio.Transport.Models.Resolve
{
    public class ResolveConfig : ModelBase
    {
        public bool Active { get; set; }

        [ValidateObject]
        public ConfigIpResolve IpV4Resolve { get; set; } = new ConfigIpResolve();

        [HostName(AllowNullOrWhitespace = true, Types = new[] { UriHostNameType.Dns })]
        public string Suffix { get; set; }
    }
}
