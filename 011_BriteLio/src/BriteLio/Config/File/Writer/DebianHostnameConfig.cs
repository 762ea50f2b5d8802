/*
 * Produces hostname file content. The constructor takes the target path from settings, and Write
 * returns just the Hostname text with no trailing newline.
 */
using System.IO;
using BriteLio.Config.Hosting;

namespace BriteLio.Config.File.Writer
{
  public class DebianHostnameConfig : FileWriterBase
  {
    public DebianHostnameConfig(ISettings settings)
    {
      this.Path = settings.SysHostnameConfigPath;
    }

    public string Path { get; set; }
    public string Hostname { get; set; }

    protected override void WriteIntern(TextWriter writer)
    {
      writer.Write(this.Hostname);
    }
  }
}
