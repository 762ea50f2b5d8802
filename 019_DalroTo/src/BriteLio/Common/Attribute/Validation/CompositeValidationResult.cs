/*
 * A validation result that carries one summary message plus the individual results gathered under
 * it, so a caller can report a top-level failure and still inspect each nested one.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Common.Attribute.Validation
{
	internal class CompositeValidationResult : ValidationResult
	{
		/// <summary>
		/// Filled only through AddResult; Results hands out this same list rather than a copy.
		/// </summary>
		private readonly List<ValidationResult> _results = new List<ValidationResult>();

		public CompositeValidationResult(string errorMessage) : base(errorMessage)
		{
		}

		public CompositeValidationResult(string errorMessage, IEnumerable<string> memberNames)
			: base(errorMessage, memberNames)
		{
		}

		protected CompositeValidationResult(ValidationResult validationResult)
			: base(validationResult)
		{
		}

		public IEnumerable<ValidationResult> Results
		{
			get { return _results; }
		}

		public void AddResult(ValidationResult validationResult)
		{
			_results.Add(validationResult);
		}
	}
}
