/*
 * Holds the options for a discovery run: an optional IPv4 range, a timeout limited to 1 through 60
 * that defaults to 5, and a clear flag that defaults to true. Both range ends start as 0.0.0.0.
 * They are validated only when UseRange is set, and one shared IPv4 address attribute does the
 * checking.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Net;
using System.Net.Sockets;
using DalroTo.LorriVel.Attributes.Validation;

namespace DalroTo.LorriVel.Model
    {
    public class DiscoveryModel : IValidatableObject
        {
        public bool UseRange
            {
            get;
            set;
            }

        public string RangeHead
            {
            get;
            set;
            } = IPAddress.Any.ToString();

        public string RangeTail
            {
            get;
            set;
            } = IPAddress.Any.ToString();

        [Range(1, 60)]
        public int TimeOut
            {
            get;
            set;
            } = 5;

        public bool Clear
            {
            get;
            set;
            } = true;

        /// <summary>
        /// Each end is checked with a fresh context whose MemberName is set, so a failure is
        /// attached to RangeHead or RangeTail. A valid value gives ValidationResult.Success, which
        /// is null, so the sequence can hold null entries.
        /// </summary>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
            {
            if (UseRange)
                {
                yield return
                    ipAddressValidator.GetValidationResult(
                        RangeHead,
                        new ValidationContext(this)
                            {
                            MemberName = nameof(RangeHead)
                            });
                yield return
                    ipAddressValidator.GetValidationResult(
                        RangeTail,
                        new ValidationContext(this)
                            {
                            MemberName = nameof(RangeTail)
                            });
                }
            }

        /// <summary>
        /// Initialized per instance at construction, so it is ready before Validate runs even
        /// though it is declared after it. It rejects blank range ends.
        /// </summary>
        private readonly IpAddressAttribute ipAddressValidator = new IpAddressAttribute
            {
            AddressFamily = AddressFamily.InterNetwork,
            AllowNullOrWhitespace = false
            };
        }
    }
