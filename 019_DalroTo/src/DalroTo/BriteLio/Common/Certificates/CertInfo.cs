/*
 * Property bag for one certificate's parsed details, filled by the OpenSSL converter and held by
 * the certificate stores.
 */
using System;

namespace DalroTo.BriteLio.Common.Certificates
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

        public override string ToString()
        {
            // Builds a multi-line summary with CRLF line endings; Length is left blank when Bytes
            // is null.
            return $"SHA1 Fingerprint: {Fingerprint}\r\nFormat: {Format}\r\nSubject: {Subject}\r\nIssuer: {Issuer}\r\nHasPrivateKey: {HasPrivateKey}\r\nIsSelfSigned: {IsSelfSigned}\r\nValid: {ValidFrom} - {ValidUntil}\r\nLength: {Bytes?.Length}\r\n";
        }
    }

}
