/*
 * Rejects a configuration whose two DNS server entries are the same string. Unlike the address
 * rules, it runs in every mode except DhcpIpAndDns, including ManualStatic. It passes when either
 * entry is blank.
 */
using System.ComponentModel.DataAnnotations;
using BriteLio.Common.Attribute.Validation;
using BriteLio.Transport.Models.Network;
using BriteLio.Transport.Translation;

namespace BriteLio.Transport.ValidationRules.Network
{
    public class DnsAddressesAreDifferentRule : ValidationRuleBase<ConfigIpV4>
    {
        public DnsAddressesAreDifferentRule()
        {
            ErrorMessage = TranslationKey.ERROR_NETWORK_DNSSRV1_EQ_DNSSRV2.ToString();
        }

        protected override ValidationResult IsValidIntern(ConfigIpV4 instance, object property, ValidationContext context)
        {
            // Only DhcpIpAndDns skips the check. Every other mode compares the entries.
            if (instance.Mode == IPConfigMode.DhcpIpAndDns)
            {
                return ValidationResult.Success;
            }

            if (string.IsNullOrWhiteSpace(instance.DnsSrv1))
            {
                return ValidationResult.Success;
            }

            if (string.IsNullOrWhiteSpace(instance.DnsSrv2))
            {
                return ValidationResult.Success;
            }

            if (!instance.DnsSrv1.Equals(instance.DnsSrv2))
            {
                return ValidationResult.Success;
            }

            return new ValidationResult(ErrorMessage, new[]
            {
                nameof(ConfigIpV4.DnsSrv1),
                nameof(ConfigIpV4.DnsSrv2),
                nameof(ConfigIpV4.Mode)
            });
        }
    }
}
