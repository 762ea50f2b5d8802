/*
 * Checks that text parses as a URI of the configured Kind, that an absolute URI uses one of
 * Schemes, and, when RequireHost is set, that it has a host. Null or blank input passes only when
 * AllowEmpty is set.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace BriteLio.Common.Attribute.Validation
{
	internal class UriAttribute : ValidationAttribute
	{
		public bool AllowEmpty { get; set; }
		public UriKind Kind { get; set; }
		public bool RequireHost { get; set; }
		/// <summary>
		/// Uri reports schemes in lower case and Contains is case-sensitive, so entries here must
		/// be lower case.
		/// </summary>
		public string[] Schemes { get; set; } = new[] { Uri.UriSchemeHttp, Uri.UriSchemeHttps };

		public UriAttribute()
		{
			ErrorMessage = "ERROR_URI_INVALID";
		}

		protected override ValidationResult IsValid(object value, ValidationContext validationContext)
		{
			// DisplayName is read before any check runs, so validationContext must not be null.
			var invalid = new ValidationResult(ErrorMessage, new[] { validationContext.DisplayName });
			if (value == null)
			{
				if (!AllowEmpty)
				{
					return invalid;
				}
				return ValidationResult.Success;
			}

			var val = value as string ?? value.ToString();

			if (string.IsNullOrWhiteSpace(val))
			{
				if (!AllowEmpty)
				{
					return invalid;
				}
				return ValidationResult.Success;
			}

			Uri uri;
			if (Uri.TryCreate(val, Kind, out uri))
			{
				if (uri.IsAbsoluteUri && !Schemes.Contains(uri.Scheme))
				{
					return invalid;
				}
				// Relative URIs skip the scheme test above but always fail here when RequireHost
				// is set.
				if (RequireHost && (!uri.IsAbsoluteUri || string.IsNullOrWhiteSpace(uri.Host)))
				{
					return invalid;
				}
			}
			else
			{
				return invalid;
			}
			return ValidationResult.Success;
		}
	}
}
