using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using DalroTo.Common.Logging;

namespace DalroTo.PersonalPrinting.FollowMe.Security
{
	/// <summary>
	/// The policy by which <see cref="System.Net.ServicePointManager"/> accepts certificates.
	/// </summary>
	 public class CustomCertPolicy : ICertificatePolicy
	{
		private static readonly ConvenientLogger Log = ConvenientLogger.Create(typeof(CustomCertPolicy));
		
		/// <summary>
		/// The URI validation callbacks, sorted by URI strings in ascending order
		/// to provide the longest matching common URI prefix
		/// </summary>
		private static readonly SortedDictionary<string, RemoteCertificateValidationCallback> UriValidationCallbacks =
			new SortedDictionary<string, RemoteCertificateValidationCallback>();
		
		/// <summary>An instance of this class.</summary>
		private static readonly CustomCertPolicy Instance = new CustomCertPolicy();
		
		/// <summary>Registers a special validation callback for the specified URI scope.</summary>
		/// <param name="uri">A URI that is used as the prefix of the scope.</param>
		/// <param name="callback">The callback to be registered.</param>
		public static void SetValidationCallback(Uri uri, RemoteCertificateValidationCallback callback)
		{
			Log.Write("SetValidationCallback", uri);
			// The key is the URI's string form, so registering the same URI again replaces the
			// earlier callback.
			UriValidationCallbacks[uri.ToString()] = callback;
			
			// Register as the default CertificatePolicy.
			ServicePointManager.CertificatePolicy = Instance;
		}
		
		/// <summary>Gets the validation callback that is registered for the URI scope.</summary>
		/// <param name="uri">A URI that is matched against the registered scope prefixes.</param>
		/// <returns>The callback or null if none are registered for the specific URI.</returns>
		public static RemoteCertificateValidationCallback GetValidationCallback(Uri uri)
		{
			string matchUri = uri.ToString();
			// A snapshot of the keys is copied on every lookup so it can be binary searched by
			// index.
			var keys = new List<string>(UriValidationCallbacks.Keys);
			
			// BinarySearch relies on the list being in SortedDictionary order; both use the
			// default string comparer, so a negative result gives the insertion point as its
			// complement.
			int pos = keys.BinarySearch(matchUri);
			if (pos >= 0)	// Item found.
				return UriValidationCallbacks[keys[pos]];
			
			// 1. ~pos is the index of the first item that is larger
			// than matchUri.
			// or
			// 2. ~pos == keys.Count if matchUri is larger than the largest item.
			pos = ~pos;
			
			// Check the predecessor item (if any) of the first item larger
			// than matchUri because this is the item most likely to match.
			if (pos - 1 >= 0 && matchUri.StartsWith(keys[pos - 1]))
				return UriValidationCallbacks[keys[pos - 1]];
			
			// Otherwise check the first item larger than matchUri (if any)
			if (pos < keys.Count && matchUri.StartsWith(keys[pos]))
				return UriValidationCallbacks[keys[pos]];
			
			// No exact match and no prefix among the neighbours: the caller treats this as
			// unregistered.
			return null;
		}

		/// <summary>
		/// Checks a certificate against the specified problem. If no custom callback is registered the
		/// certificate is rejected.
		/// </summary>
		/// <param name="srvPoint">The service point that wants to validate the server certificate.</param>
		/// <param name="certificate">The certificate</param>
		/// <param name="request">The web request associated with check</param>
		/// <param name="certificateProblem">The certificate problem.</param>
		/// <returns><c>true</c> if the certificate should be accepted; otherwise <c>false</c>.</returns>
		public bool CheckValidationResult(ServicePoint srvPoint, X509Certificate certificate, WebRequest request, int certificateProblem)
		{
			using (ConvenientLogger log = Log.Section("CheckValidationResult"))
			{
				CertificateProblem problemDescriptive;
				SslPolicyErrors errors = GetErrors(certificateProblem, out problemDescriptive);
				
				// The service point address is the URI matched against registered prefixes, not
				// the request URI.
				Uri uri = srvPoint.Address;
				bool outcome = false;
				log.Write("Validating", new { Uri = uri, certificate.Subject, Errors = errors, CertificateProblem = certificateProblem, ProblemDescriptive = problemDescriptive });
				try
				{
					RemoteCertificateValidationCallback callback = GetValidationCallback(uri);
					if (callback == null)
					{
						log.Write("ValidationCallbackMissing", uri);
						// With no callback registered for the address, the certificate is always
						// rejected, even when the problem code is None.
						return outcome;
					}
					
					var chain = new X509Chain
					{
						ChainPolicy =
						{
							RevocationMode = X509RevocationMode.NoCheck
						}
					};
					try
					{
						// The chain is built without revocation checking; a failure only adds the
						// chain flag, keeping any flags already derived from the problem code.
						if (!chain.Build(new X509Certificate2(certificate)))
							errors |= SslPolicyErrors.RemoteCertificateChainErrors;
						
						// The policy instance is passed as the sender, so callbacks cannot expect
						// an SslStream or request here.
						outcome = callback(this, certificate, chain, errors);
						log.Write("ValidationOutcome", outcome);
					}
					finally
					{
						// Reset releases the chain elements built above, even when the callback
						// throws.
						chain.Reset();
					}
				}
				catch (Exception exc)
				{
					log.Write("Error", exc);
				}
				return outcome;
			}
		}

		/// <summary>
		/// Gets the certificate problems that can occur with a secure connection.
		/// Found all constants in documentation: http://msdn.microsoft.com/en-us/library/hh256181.aspx
		/// </summary>
		private enum CertificateProblem : long
		{
			None = 0,
			
			CertEXPIRED = 0x800B0101, // A required certificate is not within its validity period when verifying against the current system clock or the timestamp in the signed file.
			CertVALIDITYPERIODNESTING = 0x800B0102, // The validity periods of the certification chain do not nest correctly.
			CertROLE = 0x800B0103, // A certificate that can only be used as an end entity is being used as a CA or visa versa
			CertPATHLENCONST = 0x800B0104, // A path length constraint in the certification chain has been violated
			CertCRITICAL = 0x800B0105,
			CertPURPOSE = 0x800B0106,
			CertISSUERCHAINING = 0x800B0107, // A certificate chain could not be built to a trusted root authority.
			CertMALFORMED = 0x800b0108, // A certificate has a malformed signature.
			CertUNTRUSTEDROOT = 0x800B0109, // Self-signed certificate that is not trusted.
			CertCHAINING = 0x800b010a,
			CertREVOKED = 0x800b010c, // A certificate was explicitly revoked by its issuer.
			CertUNTRUSTEDTESTROOT = 0x800b010d, // The root certificate is a testing certificate and the policy settings disallow test certificates.
			CertREVOCATION_FAILURE = 0x800b010e, // The revocation process could not continue - the certificate(s) could not be checked.
			CertCN_NO_MATCH = 0x800B010F, // Certificate subject name and reported host name mismatch.
			CertWRONG_USAGE = 0x800b0110,
			CertUNTRUSTEDCA = 0x800b0112, // Local machine doesn't trust CA that signed Web Services server's certificate.
		}
		
		/// <summary>Maps a <see cref="CertificateProblem"/> to its corresponding <see cref="SslPolicyErrors"/>.</summary>
		/// <param name="certificateProblem">The given certificate problem.</param>
		/// <param name="problemDescriptive">The problem descriptive.</param>
		/// <returns>The <see cref="SslPolicyErrors"/> flags corresponding to the given certificate problem.</returns>
		private static SslPolicyErrors GetErrors(int certificateProblem, out CertificateProblem problemDescriptive)
		{
			// The problem code arrives as a signed int, so values like 0x800B0101 are negative;
			// masking with 0xFFFFFFFFL widens it to the unsigned long the enum members hold,
			// otherwise no case would ever match.
			problemDescriptive = (CertificateProblem)(certificateProblem & 0xFFFFFFFFL);
			switch (problemDescriptive)
			{
				case CertificateProblem.None: return SslPolicyErrors.None;
				
					// name mismatch
				case CertificateProblem.CertROLE:
				case CertificateProblem.CertPURPOSE:
				case CertificateProblem.CertCN_NO_MATCH:
				case CertificateProblem.CertWRONG_USAGE:
					return SslPolicyErrors.RemoteCertificateNameMismatch;
				
					// chain errors
				case CertificateProblem.CertUNTRUSTEDROOT:
				case CertificateProblem.CertCHAINING:
				case CertificateProblem.CertISSUERCHAINING:
				case CertificateProblem.CertUNTRUSTEDCA:
					return SslPolicyErrors.RemoteCertificateChainErrors;
				
				// Unknown or unmapped problems (expired, revoked, malformed and so on) set every
				// error flag, so a callback that only tolerates one kind of error still rejects
				// them.
				default:
					return SslPolicyErrors.RemoteCertificateNotAvailable
					       | SslPolicyErrors.RemoteCertificateNameMismatch
					       | SslPolicyErrors.RemoteCertificateChainErrors;
			}
		}
	}
}
