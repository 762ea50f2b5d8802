/*
 * Base for config writers that produce text. Validate yields no results by default and is virtual,
 * so subclasses can add their own checks.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Config.File.Writer
{
  public abstract class StringWriterBase : IValidatableObject
  {
    public abstract string Write();

    public virtual IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
    {
      yield break;
    }
  }
}
