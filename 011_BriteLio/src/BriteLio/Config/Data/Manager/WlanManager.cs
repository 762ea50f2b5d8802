using BriteLio.Config.Data.Backend.Network;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models.Network;

namespace BriteLio.Config.Data.Manager
{
    /// <summary>
    /// WLAN settings are stored internally and applied to the radio, the client connection and the
    /// access point by the external backend, which reads nothing back.
    /// </summary>
    public class WlanManager : DataManagerBase<WlanConfig>, IWlanManager
    {
        private readonly IInternalWlanBackend _internalBackend;
        private readonly IExternalWlanBackend _externalBackend;

        public WlanManager(IInternalWlanBackend internalBackend, IExternalWlanBackend externalBackend)
        {
            _internalBackend = internalBackend;
            _externalBackend = externalBackend;
        }

        public IEnumerable<WlanNetwork> List() => _externalBackend.List();

        public void Disconnect() => _externalBackend.Disconnect();

        protected override WlanConfig GetInternalData() => _internalBackend.LoadData();

        protected override void SetInternalData(WlanConfig newData, WlanConfig oldData) => _internalBackend.SaveData(newData);

        protected override void SetExternalData(WlanConfig newData, WlanConfig oldData) => _externalBackend.SaveData(newData);

        /// <summary>
        /// A copy for the backup whose password is only kept encrypted.
        /// </summary>
        public static WlanConfig EncryptPasswordForBackup(WlanConfig config)
        {
            var copy = (WlanConfig)config.Clone();
            copy.PasswordEncrypted = BackupPassword.Encrypt(copy.Password);
            copy.Password = null;
            return copy;
        }

        public static WlanConfig DecryptPasswordForRestore(WlanConfig config)
        {
            config.Password = BackupPassword.Decrypt(config.PasswordEncrypted) ?? config.Password;
            config.PasswordEncrypted = null;
            return config;
        }
    }
}
