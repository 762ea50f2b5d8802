using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace DalroTo.BriteLio.Common.Attribute.Validation
{
    /// <summary>
    /// This <see cref="ValidationResult"/> can be used to detail with multiple validation results.
    /// </summary>
    internal class CompositeValidationResult : ValidationResult
    {
        /// <summary>
        /// Holds the nested results in insertion order; the composite's own message only says that
        /// something failed.
        /// </summary>
        private readonly List<ValidationResult> _results = new List<ValidationResult>();

        public CompositeValidationResult(string errorMessage) : base(errorMessage)
        {
        }

        public CompositeValidationResult(string errorMessage, IEnumerable<string> memberNames) : base(errorMessage, memberNames)
        {
        }

        /// <summary>
        /// Copy constructor for derived types; the nested result list is not part of the copy and
        /// starts empty.
        /// </summary>
        protected CompositeValidationResult(ValidationResult validationResult) : base(validationResult)
        {
        }

        /// <summary>
        /// A list of the different <see cref="ValidationResult"/>s.
        /// </summary>
        public IEnumerable<ValidationResult> Results => _results;

        /// <summary>
        /// Add <see cref="ValidationResult"/> to the results.
        /// </summary>
        public void AddResult(ValidationResult validationResult)
        {
            // Null entries are not rejected here, so readers of Results should not assume every
            // item is non-null.
            _results.Add(validationResult);
        }
    }
}
