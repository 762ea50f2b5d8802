using System.IO;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.Strato;

namespace BriteLio.Config.File.Writer
{
    /// <summary>
    /// Renders stratodesk.conf, the shell variables the Stratodesk client script reads: whether it
    /// runs, the management server, the check-in interval in seconds and the resource id.
    /// </summary>
    public class StratoFile : FileWriterBase
    {
        private readonly StratoConfig _config;
        private readonly ISettings _settings;

        public StratoFile(StratoConfig config, ISettings settings)
        {
            _config = config;
            _settings = settings;
        }

        protected override void WriteIntern(TextWriter writer)
        {
            writer.WriteLine("# Written by the configuration service; changes are overwritten.");
            writer.WriteLine($"ENABLED={(_config.IsActive ? "yes" : "no")}");
            writer.WriteLine($"SERVER=\"{_config.Server?.Trim().Replace("\"", "")}\"");
            writer.WriteLine($"INTERVAL={_config.Interval}");
            writer.WriteLine($"RID={_settings.StratoRid}");
        }
    }
}
