/*
 * Read-only view of a certificate: identity hashes, issuer and subject, validity window, raw
 * bytes, private key presence and format.
 */
using System;

namespace BriteLio.Common.Certificates
{
    public interface ICertificate
    {
        string Fingerprint { get; }
        string Hash { get; }
        bool HasPrivateKey { get; }
        bool IsSelfSigned { get; }
        string Issuer { get; }
        string IssuerHash { get; }
        byte[] Bytes { get; }
        string Subject { get; }
        DateTime ValidFrom { get; }
        DateTime ValidUntil { get; }
        
        CertificateFormat Format { get; }
    }
}
