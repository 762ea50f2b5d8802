/*
 * Keeps the security settings. It loads them from an internal backend and, if the stored password
 * is blank, puts the hash of DefaultPassword into the returned object. Password changes are stored
 * only as hashes. When settings are pushed outward, it rewrites the tpzerod config file from the
 * IsHidden flag inside a ToggleSection that stops and starts that service. Password changes work
 * through an IDataManagerAction: its Data is read, given a new hash and assigned back.
 */
using BriteLio.Common.Extensions.Security;
using System.ComponentModel.DataAnnotations;
using BriteLio.Common.Sections;
using BriteLio.Config.Data.Backend.Authentication;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.Authentication;

namespace BriteLio.Config.Data.Manager
{
    public class SecurityDataManager : DataManagerBase<SecurityConfig>,
        ISecurityDataManager
    {
        private readonly IInternSecurityDataBackend _dataBackend;
        private readonly IHost _host;
        private readonly ISettings _settings;
        public const string DefaultPassword = "print4life";

        public SecurityDataManager(IHost host, ISettings settings, IInternSecurityDataBackend dataBackend)
        {
            _dataBackend = dataBackend;
            _host = host;
            _settings = settings;
        }

        /// <summary>
        /// The old password is checked against the stored hash before the string overload runs. A
        /// mismatch throws a ValidationException with key ERROR_PASSWORD_OLD_INCORRECT on member
        /// PasswordOld, and nothing is changed.
        /// </summary>
        public void ChangePassword(IDataManagerAction<SecurityConfig> action, ChangePasswordData data)
        {
            if (!PasswordHashUtility.ValidatePassword(data.PasswordOld, action.Data.Password))
            {
                throw new ValidationException(new ValidationResult("ERROR_PASSWORD_OLD_INCORRECT", new[] { "PasswordOld" }), null, null);
            }
            ChangePassword(action, data.PasswordNew);
        }
        /// <summary>
        /// This overload does no old-password check, so callers that need one must do it first.
        /// </summary>
        public void ChangePassword(IDataManagerAction<SecurityConfig> action, string password)
        {
            SecurityConfig newData = action.Data;
            newData.Password = PasswordHashUtility.CreateHash(password);
            action.Data = newData;
        }

        protected override SecurityConfig GetInternalData()
        {
            // A null backend or a null load result gives null, and null is returned as is.
            var data = _dataBackend?.LoadData();
            if (data != null && !string.IsNullOrWhiteSpace(data.Password))
            {
                return data;
            }

            // A blank or whitespace password is replaced by the default hash only in the returned
            // object; nothing is saved here.
            if (data != null)
            {
                data.Password = PasswordHashUtility.CreateHash(DefaultPassword);
            }
            return data;
        }

        protected override void SetInternalData(SecurityConfig newdata, SecurityConfig olddata)
        {
            _dataBackend?.SaveData(newdata);
        }

        protected override void SetExternalData(SecurityConfig newdata, SecurityConfig olddata)
        {
            // The ToggleSection gets a stop delegate and a start delegate for tpzerod. The start
            // call is waited on, but the stop call's result is not.
            using (new ToggleSection<DebianServiceName>(DebianServiceName.tpzerod,
                (name, s) => _host.Shell.ServiceAction(name, DebianServiceAction.Stop),
                (name, s) => _host.Shell.ServiceAction(name, DebianServiceAction.Start).Wait(), "", true))
            {
                // IsHidden picks one of two fixed strings to write to TpZeroDConfPath.
                var lines = (newdata.IsHidden) ? "300 300" : "300 0";
                _host.FileSystem.WriteAllText(_settings.TpZeroDConfPath, lines);
            }
        }
    }
}
