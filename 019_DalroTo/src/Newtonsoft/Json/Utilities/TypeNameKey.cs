/*
 * Dictionary key that pairs an assembly name with a type name, compared by ordinal string
 * equality.
 */
using System;

namespace Newtonsoft.Json.Utilities
{
    internal struct TypeNameKey : IEquatable<TypeNameKey>
    {
        internal readonly string AssemblyName;
        internal readonly string TypeName;

        public TypeNameKey(string assemblyName, string typeName)
        {
            AssemblyName = assemblyName;
            TypeName = typeName;
        }

        public override int GetHashCode()
        {
            // A null part hashes as 0, so keys with null names still work as keys.
            return (AssemblyName?.GetHashCode() ?? 0) ^ (TypeName?.GetHashCode() ?? 0);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is TypeNameKey)) return false;
            return Equals((TypeNameKey)obj);
        }

        public bool Equals(TypeNameKey other)
        {
            // Two null names are equal, so (null, "T") matches another (null, "T").
            return AssemblyName == other.AssemblyName && TypeName == other.TypeName;
        }
    }
}
