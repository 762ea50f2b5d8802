/*
 * Base types for config generators: Write returns the complete text, and Validate yields no errors
 * unless a subclass overrides it. FileWriterBase implements Write by running WriteIntern against
 * an in-memory StringWriter and returning what it collected, so subclasses only write lines.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;

namespace DalroTo.BriteLio.Config.File.Writer
{
    public abstract class StringWriterBase : IValidatableObject
    {

        public abstract string Write();


        public virtual IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            yield break;
        }
    }

    public abstract class FileWriterBase : StringWriterBase
    {
        protected abstract void WriteIntern(TextWriter writer);
        public override string Write()
        {
            using (var writer = new StringWriter())
            {
                this.WriteIntern(writer);
                return writer.ToString();
            } 
        }
    }
}
