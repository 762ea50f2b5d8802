/*
 * List of SNMPv1 communities, each validated as a nested object; the list starts null.
 */
using System.Collections.Generic;
using DalroTo.BriteLio.Common.Attribute.Validation;

namespace DalroTo.BriteLio.Transport.Models.SNMP
{
    public class SnmpV1Config : ModelBase
    {
        [ValidateObject]
        public List<CommunityString> CommunityStrings { get; set; }
    }
}
