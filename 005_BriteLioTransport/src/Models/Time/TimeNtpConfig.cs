/*
 * NTP settings: an optional host, a server list, and poll bounds that must each lie between 3 and
 * 17. Validate adds the cross-field rule that MinPoll may not exceed MaxPoll.
 */
using System.Collections.Generic;

namespace BriteLio.Transport.Models.Time
{
	using System;
	using System.ComponentModel.DataAnnotations;
	using Common.Attribute.Validation;

	public class TimeNtpConfig : ModelBase, IValidatableObject
	{
		[HostName(
			Types = new[] { UriHostNameType.Dns, UriHostNameType.IPv4, UriHostNameType.IPv6 },
			AllowNullOrWhitespace = true)]
		public string Server { get; set; }

		public string[] Servers { get; set; }

		[Range(3, 17,         ErrorMessage = "ERRPR_TIME_MINPOLL_INVALID")]
		public int? MinPoll { get; set; }

		[Range(3, 17, ErrorMessage = "ERRPR_TIME_MAXPOLL_INVALID")]
		public int? MaxPoll   { get; set; }

		public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
		{
			// The bounds are compared only when both are set: 10 and 6 fail, 6 and 6 pass, and 10
			// with no MaxPoll passes.
			if (MinPoll.HasValue)
			{
				if (MaxPoll.HasValue)
				{
					if (MinPoll.Value > MaxPoll.Value)
					{
						yield return new ValidationResult("ERROR_TIME_MINPOLL_GREATER_MAXPOLL", new[] { "MinPoll", "MaxPoll" });
                    }
                }
            }
        }

	}
}
