/*
 * A settable property bag implementing ICertificate, which
 * OpenSslCertConverter.ParseOpenSslCertInfo fills from openssl output.
 */
using System;

namespace BriteLio.Common.Certificates
{
  internal class CertInfo : ICertificate
  {
    public string Fingerprint { get; set; }

    public string Hash { get; set; }

    public bool HasPrivateKey { get; set; }

    public string Issuer { get; set; }

    public string IssuerHash { get; set; }

    public byte[] Bytes { get; set; }

    public string Subject { get; set; }

    public DateTime ValidFrom { get; set; }

    public DateTime ValidUntil { get; set; }

    public bool IsSelfSigned { get; set; }

    public CertificateFormat Format { get; set; }

    public string Origin { get; set; }

    /// <summary>
    /// Gives a multi-line summary for logs; Length prints empty when Bytes is null.
    /// </summary>
    public override string ToString() =>
$@"SHA1 Fingerprint: {Fingerprint}
Format: {Format}
Subject: {Subject}
Issuer: {Issuer}
HasPrivateKey: {HasPrivateKey}
IsSelfSigned: {IsSelfSigned}
Valid: {ValidFrom} - {ValidUntil}
Length: {Bytes?.Length}
";
  }
}
