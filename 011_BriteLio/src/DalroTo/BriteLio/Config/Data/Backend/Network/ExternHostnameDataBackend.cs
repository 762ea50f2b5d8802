/*
 * Keeps the machine hostname in step with NetworkConfig. Loading asks the host for the live
 * hostname. Saving writes the new name to the system hostname file and then applies it to the
 * running system. The same IHost supplies the file system given to the base class and the hostname
 * operations.
 */
namespace DalroTo.BriteLio.Config.Data.Backend.Network
{
    using System;

    using DalroTo.BriteLio.Common.Logging;
    using DalroTo.BriteLio.Config.Hosting;
    using DalroTo.BriteLio.Transport.Models.Network;

    /// <summary>
    ///     writes the hostname to the system hostname file
    /// </summary>
    public class ExternHostnameDataBackend : FileDataBackendBase<NetworkConfig>, IExternHostnameDataBackend
    {
        private readonly IHost Host;

        public ExternHostnameDataBackend(ILogService logService, IHost host, ISettings settings)
            : base(logService, host?.FileSystem, settings.SysHostnameConfigPath)
        {
            // The base call uses host?.FileSystem, so a null host reaches this check and raises
            // ArgumentNullException instead of failing inside the initializer.
            if (host == null)
            {
                throw new ArgumentNullException(nameof(host));
            }

            this.Host = host;
        }

        /// <inheritdoc />
        protected override NetworkConfig GetData()
        {
            // The value comes from the host rather than from the file, so it reflects the running
            // system.
            string currentHostname = this.Host.GetHostname();
            return new NetworkConfig
            {
                Desc = new ConfigDesc
                {
                    Hostname = currentHostname
                }
            };
        }

        /// <inheritdoc />
        protected override void SetData(NetworkConfig data)
        {
            // A null config, a null Desc, or a blank or whitespace hostname changes nothing,
            // neither the file nor the live hostname.
            if (!string.IsNullOrWhiteSpace(data?.Desc?.Hostname))
            {
                this.Host.FileSystem.WriteAllText(this.Path, data.Desc.Hostname);
                this.Host.ChangeHostname(data.Desc.Hostname);
            }
        }
    }
}
