/*
 * A validation result that carries an error message and also collects nested validation results.
 * AddResult appends to a private list, and Results exposes that same list, so results added later
 * still appear through an enumerable taken earlier.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Common.Attribute.Validation
{
  public class CompositeValidationResult : ValidationResult
  {
    private readonly List<System.ComponentModel.DataAnnotations.ValidationResult> _results = new List<System.ComponentModel.DataAnnotations.ValidationResult>();

    public CompositeValidationResult(string errorMessage) : base(errorMessage) { }
    public CompositeValidationResult(string errorMessage, IEnumerable<string> memberNames) : base(errorMessage, memberNames) { }
    protected CompositeValidationResult(System.ComponentModel.DataAnnotations.ValidationResult validationResult) : base(validationResult) { }
    
    public IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> Results
    {
      get { return _results; }
    }

    public void AddResult(System.ComponentModel.DataAnnotations.ValidationResult validationResult)
    {
      _results.Add(validationResult);
    }
  }
}
