/*
 * Validates IP address text. With IPv4Only set, the text must have four dotted groups and parse to
 * an IPv4 address; otherwise any form IPAddress.TryParse accepts passes. Null or whitespace passes
 * by default through AllowNullOrWhitespace.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace BriteLio.Common.Attribute.Validation
{
	internal class IpAddressAttribute : ValidationAttribute
	{
		private static readonly Lazy<Regex> ipV4Regex = new Lazy<Regex>(() => new Regex(@"^([0-9]{1,3}\.){3}[0-9]{1,3}$", RegexOptions.Compiled));
		private bool ipv4only;

		public bool AllowNullOrWhitespace { get; set; } = true;

		public bool IPv4Only
		{
			get
			{
				return ipv4only;
			}
			set
			{
				// Setting IPv4Only also replaces ErrorMessage with the matching IPv4 or IPv6 key.
				this.ErrorMessage = value ? "ERROR_IPV4_ADDRESS_INVALID" : "ERROR_IPV6_ADDRESS_INVALID";
				ipv4only = value;
			}
		}

		protected override ValidationResult IsValid(object value, ValidationContext validationContext)
		{
			if (value == null)
			{
				if (!AllowNullOrWhitespace)
				{
					return new ValidationResult(this.ErrorMessage);
				}
				return ValidationResult.Success;
			}

			var val = value as string ?? value.ToString();

			if (string.IsNullOrWhiteSpace(val))
			{
				if (!AllowNullOrWhitespace)
				{
					return new ValidationResult(this.ErrorMessage);
				}
				return ValidationResult.Success;
			}

			// Needed because TryParse also accepts short forms, such as 10.1 or a bare number, as
			// IPv4.
			if (IPv4Only && !ipV4Regex.Value.IsMatch(val))
			{
				return new ValidationResult(this.ErrorMessage);
			}

			IPAddress ip;
			if (!IPAddress.TryParse(val, out ip))
			{
				return new ValidationResult(this.ErrorMessage);
			}

			if (IPv4Only && ip.AddressFamily != AddressFamily.InterNetwork)
			{
				return new ValidationResult(this.ErrorMessage);
			}

			return ValidationResult.Success;
		}
	}
}
