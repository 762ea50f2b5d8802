/*
 * Loads FollowMeConfig from the service defaults file through the injected editor, and saves
 * through the same editor. A save reads the current file text first and writes back the editor's
 * rewrite of it.
 */
using BriteLio.Common.Logging;
using BriteLio.Config.File.Editor;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.PersonalPrinting;

namespace BriteLio.Config.Data.Backend.PersonalPrinting
{
	public class ExternRenbeZoBackend : FileDataBackendBase<FollowMeConfig>, IExternPPServiceBackend
	{
		private readonly ITPHubPPSvcDefaultsEditor _editor;

		public ExternRenbeZoBackend(
			ILogService logService,
			IHost host,
			ISettings settings,
			ITPHubPPSvcDefaultsEditor editor)
			: base(logService, host?.FileSystem, settings?.PPServiceDefaultPath)
		{
			if (host == null) throw new ArgumentNullException(nameof(host));
			if (editor == null) throw new ArgumentNullException(nameof(editor));

			this._editor = editor;
		}

		protected override FollowMeConfig GetData()
		{
			return _editor.Load(GetFileText(), new FollowMeConfig());
		}

		protected override void SetData(FollowMeConfig data)
		{
			// The existing text goes to the editor, so the new content is derived from the current
			// file rather than written from scratch.
			var fileContent = GetFileText();
			var newFileContent = _editor.Save(fileContent, data);
			SetFileText(newFileContent);
		}
	}
}
