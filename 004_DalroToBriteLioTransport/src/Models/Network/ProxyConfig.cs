/*
 * Holds HTTP proxy settings as public fields. Validate requires both a port and a host only when
 * the proxy is active. A second class carries the same three values under other names.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace DalroTo.BriteLio.Transport.Models.Network
{
    public class ProxyConfig : ModelBase
    {
        public bool IsActive;
        public string Host;
        public uint? Port;

        /// <summary>
        /// When IsActive is true and both values are present, nothing is yielded. When both are
        /// missing, two errors are yielded, one for Port and one for Host. When the proxy is
        /// inactive, only Success is yielded and Host and Port are not looked at.
        /// </summary>
        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            if (IsActive)
            {
                if (!Port.HasValue)
                    yield return new ValidationResult("ERROR_PROXY_PORT_MISSING", new[] { nameof(Port) });

                if (string.IsNullOrWhiteSpace(Host))
                    yield return new ValidationResult("ERROR_PROXY_HOST_MISSING", new[] { nameof(Host) });
            }
            else
            {
                yield return ValidationResult.Success;
            }
        }
    }

    /// <summary>
    /// Mirrors ProxyConfig with Address and TcpPort in place of Host and Port. It has no Validate
    /// override.
    /// </summary>
    public class ProxyConfigPowershellModel : ModelBase
    {
        public bool IsActive;
        public string Address;
        public uint? TcpPort;
    }
}
