/*
 * Gives every model cloning, equality, hashing and string output through Newtonsoft.Json, plus a
 * default validation hook. Equality and hashing both serialize the whole object, so they compare
 * all serialized public properties. The hash is cached in RevisionHash.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace DalroTo.BriteLio.Transport.Models
{
    public abstract class ModelBase : ICloneable, IValidatableObject
    {
        private int? _revisionHash;

        public virtual int? RevisionHash
        {
            // Without a cached or assigned value, the getter computes the hash, and computing it
            // also caches it.
            get => _revisionHash ?? GetHashCode();
            set => _revisionHash = value;
        }

        public object Clone()
        {
            // Round-trips through JSON into the runtime type, so only serialized properties are
            // copied.
            var copy = JsonConvert.SerializeObject(this);
            return JsonConvert.DeserializeObject(copy, GetType());
        }

        public override bool Equals(object obj)
        {
            if ((object)this == obj) return true;
            if (obj == null) return false;
            // Accepts instances of this type or a subtype; the content comparison then decides.
            if (!(GetType().IsInstanceOfType(obj))) return false;
            return this.EqualsByContent(obj);
        }

        protected virtual bool EqualsByContent(object obj)
        {
            var value1 = JsonConvert.SerializeObject(this);
            var value2 = JsonConvert.SerializeObject(obj);
            return string.Equals(value1, value2);
        }

        public override int GetHashCode()
        {
            // Zeroed first because RevisionHash is itself serialized: if it were left null, its
            // getter would call GetHashCode again and recurse without end.
            _revisionHash = 0;
            var hash = JsonConvert.SerializeObject(this).GetHashCode();
            _revisionHash = hash;
            return _revisionHash ?? 0;
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// The default reports success; subclasses override it to add their own checks.
        /// </summary>
        public virtual IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            yield return ValidationResult.Success;
        }
    }
}
