/*
 * Keeps Follow Me service settings in the service defaults file, delegating parsing and editing to
 * ITPHubPPSvcDefaultsEditor. Loading passes the file text and a fresh FollowMeConfig to the
 * editor. Saving passes the current file text and the new data, and writes back the text the
 * editor returns.
 */
namespace DalroTo.BriteLio.Config.Data.Backend.PersonalPrinting.Service
{
    using System;

    using DalroTo.BriteLio.Common.Logging;
    using DalroTo.BriteLio.Config.File.Editor;
    using DalroTo.BriteLio.Config.Hosting;
    using DalroTo.BriteLio.Transport.Models.PersonalPrinting;

    public class ExternRenbeZoBackend : FileDataBackendBase<FollowMeConfig>, IExternPPServiceBackend
    {
        /// <summary>
        /// Stores informations about settings of userdefinitions inside /etc/default/tphubpp
        /// </summary>
        private readonly ITPHubPPSvcDefaultsEditor _editor;

        public ExternRenbeZoBackend(ILogService logService, IHost host, ISettings settings, ITPHubPPSvcDefaultsEditor editor)
            : base(logService, host?.FileSystem, settings?.PPServiceDefaultPath)
        {
            // The base call uses host?.FileSystem and settings?.PPServiceDefaultPath, so a null
            // host reaches this check instead of failing in the initializer.
            if (host == null)
            {
                throw new ArgumentNullException("host");
            }

            if (editor == null)
            {
                throw new ArgumentNullException(nameof(editor));
            }

            this._editor = editor;
        }

        /// <summary>
        /// read the contents of the file
        /// </summary>
        protected override FollowMeConfig GetData()
        {
            return this._editor.Load(this.GetFileText(), new FollowMeConfig());
        }

        protected override void SetData(FollowMeConfig data)
        {
            // The current text is read first, so the editor works on what is already in the file
            // rather than starting from nothing.
            this.SetFileText(this._editor.Save(this.GetFileText(), data));
        }
    }
}
