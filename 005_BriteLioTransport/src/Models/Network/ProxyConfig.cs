/*
 * Holds HTTP proxy settings whose host and port are checked only when the proxy is switched on.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using BriteLio.Common.Attribute.Validation;

namespace BriteLio.Transport.Models.Network
{
    public class ProxyConfig : ModelBase
    {
        public bool IsActive { get; set; }

        public string Host { get; set; }

        public uint? Port { get; set; }

        /// <summary>
        /// An active proxy yields one error for a null Port and one for a blank Host, so both can
        /// appear together. A complete active proxy yields nothing. An inactive proxy yields a
        /// single Success whatever Host and Port hold.
        /// </summary>
        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            if (IsActive)
            {
                if (Port == null)
                {
                    yield return new ValidationResult(@"ERROR_PROXY_PORT_MISSING", new[] { nameof(Port) });
                }

                if (string.IsNullOrWhiteSpace(Host))
                {
                    yield return new ValidationResult(@"ERROR_PROXY_HOST_MISSING", new[] { nameof(Host) });
                }
            }
            else
            {
                yield return ValidationResult.Success;
            }
        }
    }
}
