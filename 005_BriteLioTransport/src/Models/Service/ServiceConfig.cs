/*
 * Root of the service settings: five nested configs, each created up front and validated in depth,
 * plus one cross-check. Every certificate the SSL config marks as used must have its thumbprint
 * among the certificates listed in CertificateConfig, compared case-insensitively.
 */
using System.ComponentModel.DataAnnotations;
using BriteLio.Common.Attribute.Validation;
using BriteLio.Transport.Models.Certificate;
using BriteLio.Transport.Models.Ezeep;
using BriteLio.Transport.Models.Printing;
using BriteLio.Transport.Translation;
using System.Collections.Generic;
using System.Linq;

namespace BriteLio.Transport.Models.Service
{
	public class ServiceConfig : ModelBase
	{
		public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
		{
			var rootCertCheck =   SslConfig.UseClientPrintCertificate
				                  ? SslConfig.ClientPrintCertificate
				                  : null;

			var clientCertCheck = SslConfig.UseRootPrintCertificate
				                  ? SslConfig.RootPrintCertificate
				                  : null;

			var webServerCheck  = SslConfig.UseWebServerCertificate ? SslConfig.WebServerCertificate : null;

			// Unused certificates are null here and dropped by the whitespace filter, so only
			// selected, non-blank thumbprints are looked up.
			var configs = new string[] { rootCertCheck, clientCertCheck, webServerCheck };

			// A single error covers all three lookups: "AB12" matches a listed "ab12", but any
			// unmatched thumbprint yields the one message.
			if( configs.Where( r => !string.IsNullOrWhiteSpace( r ) ).Any( r => !CertificateConfig.DescCertificates.Any(
				   c =>          string.Equals( c.Thumbprint, r, System.StringComparison.InvariantCultureIgnoreCase ) ) ) )
			{
				yield return new ValidationResult( TranslationKey.ERROR_CERT_REQ_BUT_MISSING.ToString() );
			}
		}

		[ValidateObject]
		public DalroToConfig DalroToConfig
		{
			get;
			set;
		} = new DalroToConfig();
		[ValidateObject]
		public PrinterConfig PrinterConfig
		{
			get;
			set;
		} = new PrinterConfig();
		[ValidateObject]
		public SslConfig SslConfig
		{
			get;
			set;
		} = new SslConfig();
		[ValidateObject]
		public EzeepConfig EzeepConfig
		{
			get;
			set;
		} = new EzeepConfig();
		[ValidateObject]
		public CertificateConfig CertificateConfig
		{
			get;
			set;
		} = new CertificateConfig();
    }
}
