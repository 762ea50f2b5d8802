/*
 * Dictionary key that pairs a resolver type with a contract type; two keys are equal only when
 * both Type references match.
 */
using System;

namespace Newtonsoft.Json.Serialization
{
    internal struct ResolverContractKey : IEquatable<ResolverContractKey>
    {
        private readonly Type _resolverType;
        private readonly Type _contractType;

        public ResolverContractKey(Type resolverType, Type contractType)
        {
            _resolverType = resolverType;
            _contractType = contractType;
        }

        public override int GetHashCode()
        {
            // XOR is symmetric, so (A, B) and (B, A) hash the same; Equals still tells them apart.
            return _resolverType.GetHashCode() ^ _contractType.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Null or a boxed value of another type returns false.
            if (!(obj is ResolverContractKey)) return false;
            return Equals((ResolverContractKey)obj);
        }

        public bool Equals(ResolverContractKey other)
        {
            return _resolverType == other._resolverType && _contractType == other._contractType;
        }
    }
}
