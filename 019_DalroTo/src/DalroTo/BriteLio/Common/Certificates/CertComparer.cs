/*
 * Treats two certificates as equal when the hash codes of their combined "Subject, Issuer" strings
 * match. A null certificate contributes empty parts.
 */
using System;
using System.Collections.Generic;
using DalroTo.BriteLio.Common.Extensions;

namespace DalroTo.BriteLio.Common.Certificates
{
    internal class CertComparer : ICerComparer, IEqualityComparer<ICertificate>
    {
        public bool Equals(ICertificate x, ICertificate y)
        {
            return GetHashCode(x).Equals(GetHashCode(y));
        }

        public int GetHashCode(ICertificate c)
        {
            return (string.Format("{0}, {1}", c?.Subject, c?.Issuer)).GetHashCode();
        }
    }
}
