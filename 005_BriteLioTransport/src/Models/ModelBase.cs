using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using Newtonsoft.Json;

namespace BriteLio.Transport.Models
{
    /// <summary>Basisklasse für Transportverbindung</summary>
    /// <remarks>Implementiert ICloneable interface</remarks>
    public abstract class ModelBase : ICloneable, IValidatableObject
    {   
        /// <summary>Prüfsumme, um Änderungen zu erkennen</summary>
        /// <remarks>Hash wird initial aus Inhalt erstellt </remarks>
        public virtual int? RevisionHash
        {
            get
            {
                if (!revisionHash.HasValue)
                {
                    // Setting 0 first stops endless recursion, because GetHashCode serializes this
                    // object and reads RevisionHash again. The stored hash is therefore computed
                    // with RevisionHash serialized as 0.
                    revisionHash = 0;
                    revisionHash = GetHashCode();
                }

                return revisionHash;
            }
            set
            {
                revisionHash = value;
            }
        }
        /// <summary>Variable für RevisionHash</summary>
        private int? revisionHash;

        /// <summary>Erzeugt eine kopie des models</summary>
        /// <returns>Kopierte Instanz</returns>
        public object Clone()
        {
            // The JSON round trip gives a deep copy of the serialized members only, including
            // RevisionHash, as the runtime type.
            return JsonConvert.DeserializeObject(JsonConvert.SerializeObject(this), GetType());
        }

        /// <summary> Prüft die Gleichheit beider Objekte</summary>
        /// <param name="obj">Vergleichsobjekt</param>
        /// <returns>True - wenn objecte gleich sind</returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            if (ReferenceEquals(obj, null)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Also accepts instances of derived types, so a.Equals(b) can differ from b.Equals(a).
            if (!GetType().IsInstanceOfType(obj)) return false;
            return EqualsByContent(obj);
        }

        /// <summary>Methode zum prüfen der Gleichheit nach Inhalt</summary>
        /// <remarks>In abgeleiteten Klassen kann diese Methode überschrieben werden, um z.B. nur bestimmte properties zu vergleichen</remarks>
        /// <param name="obj">Zu vergleichendes object</param>
        /// <returns>True - wenn objecte gleich sind</returns>
        protected virtual bool EqualsByContent(object obj)
        {
            var me = JsonConvert.SerializeObject(this);
            var other = JsonConvert.SerializeObject(obj);
            // The JSON includes RevisionHash, so objects with the same data but different stored
            // hashes are unequal.
            return string.Equals(me, other);
        }

        /// <summary>Prüfsumme</summary>
        /// <returns>Prüfsumme</returns>
        public override int GetHashCode()
        {
            // Changes whenever any serialized property changes, so do not mutate an instance while
            // it is a dictionary key.
            return JsonConvert.SerializeObject(this).GetHashCode();
        }

        /// <summary>Ausgabewert als string</summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>Validierung des Models (IValidatableObject)</summary>
        /// <remarks>Wird von .net aufgerufen</remarks>
        /// <param name="validationContext">Kontext der Validierung</param>
        /// <returns>Liste der Fehler</returns>
        public virtual IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // Yields ValidationResult.Success, which is null. Overrides that forward base results
            // pass it on.
            yield return ValidationResult.Success;
        }
    }
}
