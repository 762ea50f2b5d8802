/*
 * Decides whether a TLS server certificate is accepted, and is used as a
 * RemoteCertificateValidationCallback. IsServerCertValid logs any chain problems, picks one of
 * four modes from the settings and the platform's policy errors, and logs the decision. Only in
 * Validate mode does it call ValidateThumbprint, which compares the configured pin against the
 * leaf and every chain certificate.
 */
using System;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using DalroTo.Common.Logging;

namespace DalroTo.PersonalPrinting.FollowMe.Security
{
	public class ThumbprintCertValidator
	{
		readonly bool _validateServerCert;
		readonly string _expectedCertThumbprint;
		readonly ConvenientLogger _log;

		public ThumbprintCertValidator (bool validateServerCert, string expectedCertThumbprint, ILog log)
		{
			_validateServerCert    = validateServerCert;
			_expectedCertThumbprint = expectedCertThumbprint;
			_log                    = ConvenientLogger.CreateFor (log, this);
		}

		public virtual bool IsServerCertValid (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			using (var log = _log.Section ("IsServerCertValid")) {
				var chainingErrors = GetChainErrors (chain);
				if (chainingErrors != null) log.Write ("ChainingErrors", chainingErrors);

				bool res;
				string mode;

				// Modes are checked in order. With validation off, anything is accepted. With no
				// pin, the platform's verdict stands. With a pin, a name mismatch or a missing
				// certificate rejects outright. Otherwise the pin decides, and other policy errors
				// such as chain errors are not consulted here.
				if (!_validateServerCert) {
					mode = "Ignore";
					res = true;
				}
				else if (string.IsNullOrEmpty (_expectedCertThumbprint)) {
					mode = "Pass";
					res = sslPolicyErrors == SslPolicyErrors.None;
				}
				else if (sslPolicyErrors.HasFlag (SslPolicyErrors.RemoteCertificateNameMismatch)
				         || sslPolicyErrors.HasFlag (SslPolicyErrors.RemoteCertificateNotAvailable)) {
					mode = "Invalid";
					res = false;
				}
				else {
					mode = "Validate";
					res = ValidateThumbprint (certificate, chain);
				}

				log.Write (mode, new { res, certificate.Subject, certificate.Issuer, sslPolicyErrors });

				return res;
			}
		}

		bool ValidateThumbprint (X509Certificate certificate, X509Chain chain)
		{
			using (var log = _log.Section ("ValidateThumbprint")) {
				// Hash strings are hex SHA-1 thumbprints, and the comparison ignores case, so a
				// lowercase pin still matches. A null chain contributes nothing, leaving only the
				// leaf.
				var certThumbprint = new [] { certificate.GetCertHashString () };
				var chainThumbprints = chain?.ChainElements.Cast<X509ChainElement> ()
					.Select (e => e.Certificate?.GetCertHashString ()) ?? new string [0];
				var thumbprints = certThumbprint.Concat (chainThumbprints)
					.Where (tp => tp != null)
					.Distinct ()
					.ToArray ();
				var res = thumbprints.Contains (_expectedCertThumbprint, StringComparer.InvariantCultureIgnoreCase);
				// A pin above the leaf only vouches for a chain whose signatures hold; the root may be
				// untrusted or not sent.
				if (res && !string.Equals (certThumbprint [0], _expectedCertThumbprint, StringComparison.InvariantCultureIgnoreCase))
					res = chain.ChainStatus.All (s => (s.Status & ~(X509ChainStatusFlags.UntrustedRoot | X509ChainStatusFlags.PartialChain)) == X509ChainStatusFlags.NoError);
				log.Write ("result", new { res, _expectedCertThumbprint, thumbprints = string.Join (", ", thumbprints) });
				return res;
			}
		}

		static string GetChainErrors (X509Chain chain)
		{
			if (chain == null)
				return "Chain is null.";

			var certErrors = GetChainStatusErrors (chain.ChainStatus);

			var chainingErrors = chain.ChainElements.Cast<X509ChainElement> ()
				.Select ((x, i) => $"{i} {x.Certificate.Thumbprint} {x.Certificate.Subject} {x.Information} {GetChainStatusErrors (x.ChainElementStatus)}");

			// Per-element lines are only produced when the chain itself reports status entries; a
			// chain with no status entries returns null and nothing is logged.
			return certErrors == null
				? null
				: certErrors + "\n" + string.Join ("\n", chainingErrors);
		}

		static string GetChainStatusErrors (X509ChainStatus[] status)
		{
			return status == null || status.Length == 0
				? null
				: string.Join ("; ", status.Select (x => x.StatusInformation));
		}
	}
}
