using System;

namespace BriteLio.Common.Certificates
{
    [Flags]
    public enum CertificateFormat
    {
        /// <summary>
        /// Any is zero, so HasFlag(Any) is always true; compare it by equality.
        /// </summary>
        Any = 0,
        /// <summary>
        /// Not known yet: the converter reads it as PEM or DER, else converts it to PEM.
        /// </summary>
        Unknown = 1 << 0,
        Pem = 1 << 1,
        Der = 1 << 2,
        Base64 = 1 << 3,
        CaChain = 1 << 4,
        WithChain = 1 << 7,
    }
}
