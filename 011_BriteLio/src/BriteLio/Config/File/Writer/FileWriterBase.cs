/*
 * Turns TextWriter-based subclasses into StringWriterBase.Write. Each call runs WriteIntern
 * against a fresh StringWriter and returns everything it wrote.
 */
using System.IO;

namespace BriteLio.Config.File.Writer
{
  public abstract class FileWriterBase : StringWriterBase
  {
    protected abstract void WriteIntern(TextWriter writer);

    public override string Write()
    {
      using (var w = new StringWriter())
      {
        WriteIntern(w);
        return w.ToString();
      }
    }
  }
}
