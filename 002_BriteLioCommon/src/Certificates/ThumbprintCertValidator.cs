/*
 * Decides whether a TLS server certificate is accepted, using the signature of the .NET
 * RemoteCertificateValidationCallback. IsServerCertValid logs any chain errors from
 * GetChainErrors, then picks one of four outcomes from the constructor settings and the policy
 * errors: accept everything, accept only connections without policy errors, reject a missing or
 * misnamed certificate, or pin to an expected thumbprint through ValidateThumbprint. Each decision
 * is logged with its state label and the certificate's subject and issuer.
 */
using System;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using BriteLio.Common.Logging;

namespace BriteLio.Common.Certificates
{
    public class ThumbprintCertValidator
    {
        private readonly bool _validateServerCert;
        /// <summary>
        /// Hex certificate hash to pin to, compared case-insensitively; null or empty turns pinning
        /// off.
        /// </summary>
        private readonly string _expectedCertThumbprint;
        private readonly ILogHandler _loghandler;

        public ThumbprintCertValidator(bool validateServerCert, string expectedCertThumbprint, ILogHandler loghandler)
        {
            _validateServerCert = validateServerCert;
            _expectedCertThumbprint = expectedCertThumbprint;
            _loghandler = loghandler;
        }

        private enum L
        {
            ChainingErrors,
            IsServerCertValid,
            ValidateThumbprint,
        }

        public virtual bool IsServerCertValid(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            bool valid;
            string state;
            string chainErrors = GetChainErrors(chain);
            if(chainErrors != null)
            {
                _loghandler.Warning(new { L.ChainingErrors, chainErrors });
            }
            bool haveNameMismatch = sslPolicyErrors.HasFlag(SslPolicyErrors.RemoteCertificateNameMismatch);
            bool haveNotAvailable = sslPolicyErrors.HasFlag(SslPolicyErrors.RemoteCertificateNotAvailable);
            // Branch order matters. Turning validation off overrides everything else. In the
            // pinning branch, RemoteCertificateChainErrors on its own does not reject, because the
            // thumbprint check takes the place of chain trust.
            if(!_validateServerCert)
            {
                state = "Ignore";
                valid = true;
            }
            else if(string.IsNullOrEmpty(_expectedCertThumbprint))
            {
                state = "Pass";
                valid = sslPolicyErrors == SslPolicyErrors.None;
            }
            else if(haveNameMismatch || haveNotAvailable)
            {
                state = "Invalid";
                valid = false;
            }
            else
            {
                state = "Validate";
                valid = ValidateThumbprint(certificate, chain);
            }
            _loghandler.Information(new
            {
                L.IsServerCertValid,
                state,
                valid,
                Subject = certificate.Subject,
                Issuer = certificate.Issuer,
                sslPolicyErrors
            });
            return valid;
        }

        private bool ValidateThumbprint(X509Certificate certificate, X509Chain chain)
        {
            // Collects the hash of the leaf and of every chain element and drops nulls and
            // duplicates, so the pin may name the server certificate or any issuer above it.
            string[] tps = new[]
            {
                certificate.GetCertHashString()
            }
            .Concat(chain?.ChainElements.Cast<X509ChainElement>().Select(e => e.Certificate?.GetCertHashString()) ?? new string[] { })
            .Where(tp => tp != null)
            .Distinct()
            .ToArray();
            var valid = tps.Contains(_expectedCertThumbprint, StringComparer.InvariantCultureIgnoreCase);
            // When the pin matches an issuer rather than the leaf, the chain must otherwise be
            // clean. Any status flag other than UntrustedRoot and PartialChain rejects it, so a
            // pinned private root passes but a chain flagged NotTimeValid fails. A pin on the leaf
            // itself skips this check.
            if(valid && !string.Equals(certificate.GetCertHashString(), _expectedCertThumbprint, StringComparison.InvariantCultureIgnoreCase))
            {
                valid = chain.ChainStatus.All(s => (s.Status & ~(X509ChainStatusFlags.UntrustedRoot | X509ChainStatusFlags.PartialChain)) == X509ChainStatusFlags.NoError);
            }
            _loghandler.Information(new
            {
                L.ValidateThumbprint,
                valid,
                _expectedCertThumbprint,
                Thumbprints = string.Join(", ", tps)
            });
            return valid;
        }

        /// <summary>
        /// Returns a chain-level status line plus one line per element (index, thumbprint, subject,
        /// information, element status). It returns null when the chain reports no chain-level
        /// status, even if single elements carry their own.
        /// </summary>
        private static string GetChainErrors(X509Chain chain)
        {
            if(chain == null)
            {
                return "Chain is null.";
            }
            var statusMessage = GetChainStatusErrors(chain.ChainStatus);
            var certificateMessages = chain.ChainElements.Cast<X509ChainElement>().Select((x, i) => $"{i} {x.Certificate.Thumbprint} {x.Certificate.Subject} {x.Information} {GetChainStatusErrors(x.ChainElementStatus)}");
            if(statusMessage == null)
            {
                return null;
            }
            return $"{statusMessage}\n{string.Join("\n", certificateMessages)}";
        }

        private static string GetChainStatusErrors(X509ChainStatus[] status)
        {
            if(status?.Length > 0)
            {
                return string.Join("; ", status.Select(x => x.StatusInformation));
            }
            return null;
        }
    }
}
