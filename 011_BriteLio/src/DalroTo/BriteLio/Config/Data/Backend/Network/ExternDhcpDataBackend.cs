/*
 * Writes network settings out as a dhclient configuration file at the path taken from settings. A
 * NetworkConfig is rendered through DhClientFile, and the text is passed to the base class to
 * write.
 */
namespace DalroTo.BriteLio.Config.Data.Backend.Network
{
    using DalroTo.BriteLio.Common.Hosting;
    using DalroTo.BriteLio.Common.Logging;
    using DalroTo.BriteLio.Config.File.Writer;
    using DalroTo.BriteLio.Config.Hosting;
    using DalroTo.BriteLio.Transport.Models.Network;

    public class ExternDhcpDataBackend : FileDataBackendBase<NetworkConfig>, IExternDhcpDataBackend
    {
        public ExternDhcpDataBackend(ILogService logService, IFileSystem fs, ISettings settings)
            : base(logService, fs, settings.DhClientPath)
        {
        }

        /// <inheritdoc />
        protected override NetworkConfig GetData()
        {
            // The dhclient file is never parsed back, so loading through this backend yields null
            // rather than a NetworkConfig.
            return null;
        }

        /// <inheritdoc />
        protected override void SetData(NetworkConfig data)
        {
            DhClientFile newDhClientFile = new DhClientFile(data);
            this.SetFileText(newDhClientFile.ToString());
        }
    }
}
