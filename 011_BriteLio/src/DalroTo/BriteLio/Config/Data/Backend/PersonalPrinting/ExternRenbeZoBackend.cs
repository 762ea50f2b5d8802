/*
 * Reads and writes a FollowMeConfig in the file at PPServiceDefaultPath through an injected editor
 * that turns the file text into a config and a config back into file text.
 */
using DalroTo.BriteLio.Config.File.Editor;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Transport.Models.PersonalPrinting;

namespace DalroTo.BriteLio.Config.Data.Backend.PersonalPrinting
{
    public class ExternRenbeZoBackend : FileDataBackendBase<FollowMeConfig>, IExternPPServiceBackend
    {
        private readonly IEditor<FollowMeConfig> _editor;

        public ExternRenbeZoBackend(IHost host, ISettings settings, IEditor<FollowMeConfig> editor)
            : base(host?.FileSystem, settings?.PPServiceDefaultPath)
        {
            if (host == null)
                throw new System.ArgumentNullException(nameof(host));
            if (editor == null)
                throw new System.ArgumentNullException(nameof(editor));
            _editor = editor;
        }

        protected override FollowMeConfig GetData()
        {
            // The editor receives the raw file text together with a new, default FollowMeConfig
            // object.
            return _editor.Load(GetFileText(), new FollowMeConfig());
        }

        protected override void SetData(FollowMeConfig data)
        {
            // The current file text is read first and handed to the editor with the new data; the
            // editor's returned text replaces the file.
            SetFileText(_editor.Save(GetFileText(), data));
        }
    }
}
