/*
 * Gives configuration models copying, equality, hashing and text output built on the Json.NET
 * serialization of the whole object, and a default validation that passes.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace DalroTo.BriteLio.Transport.Models
{
    public class ResultDictionary : Dictionary<string, Object>
    {

    }
    public abstract class ModelBase : ICloneable, IValidatableObject
    {
        private int? _revisionHash;
        public virtual int? RevisionHash
        {
            // Without a stored value, GetHashCode computes and stores one, so later reads return
            // that stored hash until it is reassigned or GetHashCode runs again.
            get => _revisionHash ?? GetHashCode();
            set => _revisionHash = value;
        }

        public object Clone()
        {
            // Deep copy by JSON round-trip into the runtime type; only members Json.NET writes and
            // reads back survive the copy.
            return JsonConvert.DeserializeObject(JsonConvert.SerializeObject(this), GetType());
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;

            if (obj == null)
                return false;

            if (GetType().IsInstanceOfType(obj) == false)
                return false;

            return EqualsByContent(obj);
        }

        protected virtual bool EqualsByContent(object obj)
        {
            var thisJson = JsonConvert.SerializeObject(this);
            var objJson = JsonConvert.SerializeObject(obj);
           
            return String.Equals(thisJson, objJson);
        }

        public override int GetHashCode()
        {
            // Zeroed first so the RevisionHash getter, read while this object is serialized,
            // returns 0 instead of re-entering this method.
            _revisionHash = 0;
            _revisionHash = JsonConvert.SerializeObject(this).GetHashCode();
            return _revisionHash ?? 0;
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }


        public virtual IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            yield return ValidationResult.Success;
        }
    }
}
