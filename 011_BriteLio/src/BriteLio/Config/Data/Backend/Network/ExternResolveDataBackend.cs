/*
 * Reads the resolver configuration file at the settings path, has the injected editor parse its
 * text into a ResolveConfig, and maps the search suffix and the first two IPv4 name servers into a
 * NetworkConfig. SetData is empty, so a save through this backend leaves the file untouched.
 */
using BriteLio.Common.Logging;
using BriteLio.Config.File.Editor;
using BriteLio.Config.File.Writer;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.Network;
using BriteLio.Transport.Models.Resolve;

namespace BriteLio.Config.Data.Backend.Network
{
	public class ExternResolveDataBackend : FileDataBackendBase<NetworkConfig>, IExternResolveDataBackend
	{

		private readonly IDebianResolveEditor Editor; 

		public ExternResolveDataBackend(ILogService logservice,
										IHost host,
										ISettings settings,
										IDebianResolveEditor editor)
			: base(logservice, host?.FileSystem, settings?.DebianResolverConfigPath)
		{
			if (host == null) throw new ArgumentNullException(nameof(host));
			if (editor == null) throw new ArgumentNullException(nameof(editor));

			Editor = editor;
		}

		protected override NetworkConfig GetData()
		{
			// A fresh ResolveConfig is passed in as the target the editor fills from the file
			// text.
			var resolveConfig = Editor.Load(GetFileText(), new ResolveConfig());
			var networkConfig = new NetworkConfig {IpV4 = new ConfigIpV4 {Suffix = resolveConfig.Suffix}};
			CopyFromResolveConfigTo(resolveConfig?.IpV4Resolve, networkConfig.IpV4);
			return networkConfig;
		}
		protected override void SetData(NetworkConfig data)
		{
			
		}

		private void CopyFromResolveConfigTo(ConfigIpResolve from, ConfigIpV4 to)
		{
			// If the parsed config has no IPv4 resolve block, the method returns early and DnsSrv1
			// and DnsSrv2 stay unset.
			if (from == null || to == null) return;
			to.DnsSrv1 = from.Server1;
			to.DnsSrv2 = from.Server2;
		}
	}
}
