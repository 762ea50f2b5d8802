/*
 * Models one SNMPv1 community with its write right. The class checks itself in Validate and
 * rejects a writable entry with a blank community. It also nests WriteRightAttribute, which does
 * the same check for any type by looking up the community property by name through reflection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using DalroTo.BriteLio.Transport.Translation;

namespace DalroTo.BriteLio.Transport.Models.SNMP
{
    public class CommunityString : ModelBase
    {
        public bool WriteRight { get; set; }

        [StringLength(32, ErrorMessage = "SNMP_COMMUNITY_LENGTH_ERROR")]
        public string Community { get; set; }

        public CommunityString()
        {
            this.WriteRight = false;
            this.Community = "";
        }

        public CommunityString(bool right, string value)
        {
            WriteRight = right;
            Community = value;
        }

        /// <summary>
        /// A read-only entry may be blank; only WriteRight true with a blank Community yields the
        /// translated RIGHT_ACCESS key.
        /// </summary>
        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            if (WriteRight && string.IsNullOrWhiteSpace(Community))
            {
                yield return new ValidationResult(TranslationKey.RIGHT_ACCESS.ToString());
                validationContext.DisplayName = "Community";
            }
        }

        public class WriteRightAttribute : ValidationAttribute
        {
            private readonly String _communityString;

            public WriteRightAttribute(string communityString)
            {
                _communityString = communityString;
            }

            protected override ValidationResult IsValid(object value, ValidationContext validationContext)
            {
                // If the named property is absent, the check does not skip: the error text names
                // the missing property.
                var communityStringProperty = validationContext.ObjectType.GetProperty(_communityString);

                if (communityStringProperty == null)
                    return new ValidationResult(string.Format("Unknown property: {0}", _communityString));

                var communityStringPropertyValue = communityStringProperty.GetValue(validationContext.ObjectInstance, null);

                // Convert.ToBoolean turns a null value into false, so an unset flag never fails.
                var propertyValue = Convert.ToBoolean(value);
                var stringValue = communityStringPropertyValue?.ToString();

                if (propertyValue && string.IsNullOrWhiteSpace(stringValue))
                    return new ValidationResult(FormatErrorMessage(validationContext.DisplayName));

                // Null here is what ValidationResult.Success stands for, so the value passes.
                return null;
            }
        }
    }
}
