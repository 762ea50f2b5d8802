/*
 * Two certificates count as equal when the hash codes of their "Subject, Issuer" text match; a
 * null certificate hashes as ", ".
 */
using System.Collections.Generic;

namespace BriteLio.Common.Certificates
{
    public class CertComparer : ICertificateComparer, IEqualityComparer<ICertificate>
    {
        public bool Equals(ICertificate x, ICertificate y)
            => GetHashCode(x).Equals(GetHashCode(y));
        
        public int GetHashCode(ICertificate c) 
            => $"{c?.Subject}, {c?.Issuer}".GetHashCode();
    }
}
