/*
 * Maps the DNS suffix and two name servers between the Debian resolver file and a NetworkConfig.
 * An IEditor turns the file text into a ResolveConfig on read. On write, it receives the existing
 * text together with the new values and returns the text to store.
 */
using System;
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Config.Data.Hosting;
using DalroTo.BriteLio.Config.File.Editor;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Transport.Models.Network;
using DalroTo.BriteLio.Transport.Models.Resolve;

namespace DalroTo.BriteLio.Config.Data.Backend.Network
{
	public class ExternResolveDataBackend : FileDataBackendBase<NetworkConfig>, IExternResolveDataBackend
	{
		private readonly IEditor<ResolveConfig> Editor;

		public ExternResolveDataBackend(ILogService logservice, IHost host, ISettings settings, IEditor<ResolveConfig> editor) : base(logservice, host?.FileSystem, settings?.DebianResolverConfigPath)
		{
			if (host == null) throw new ArgumentNullException(nameof(host));
			if (editor == null) throw new ArgumentNullException(nameof(editor));

			Editor = editor;
		}

		protected override NetworkConfig GetData()
		{
			// Load gets the current file text and an empty ResolveConfig as its starting value.
			var resolveConfig = Editor.Load(GetFileText(), new ResolveConfig());

			// Only the IPv4 suffix and name servers are set; every other part of the result is
			// left unset.
			var network = new NetworkConfig
			{
				IpV4 = new ConfigIpV4
				{
					Suffix = resolveConfig.Suffix
				}
			};

			CopyFromResolveConfigTo(resolveConfig?.IpV4Resolve, network.IpV4);

			return network;
		}

		protected override void SetData(NetworkConfig data)
		{
			// A null config leaves the file untouched.
			if (data == null)
				return;

			// Active is always set and only IPv4 name servers are written, so data.IpV4 must be
			// non-null.
			var resolveConfig = new ResolveConfig
			{
				Active = true,
				Suffix = data.IpV4.Suffix,
				IpV4Resolve = new ConfigIpResolve { Server1 = data.IpV4.DnsSrv1, Server2 = data.IpV4.DnsSrv2 }
			};

			SetFileText(Editor.Save(GetFileText(), resolveConfig));
		}

		private void CopyFromResolveConfigTo(ConfigIpResolve from, ConfigIpV4 to)
		{
			// If either side is null, DnsSrv1 and DnsSrv2 are left unset.
			if (from == null || to == null)
				return;

			to.DnsSrv1 = from.Server1;
			to.DnsSrv2 = from.Server2;
		}
	}
}
