/*
 * Stores FollowMeConfig as XML in the follow-me config file. Loading returns a default
 * FollowMeConfig when the file does not exist, and otherwise deserializes the file text. Saving
 * serializes into a string with four-space indentation and no XML declaration, then writes that
 * string as the file text.
 */
using BriteLio.Common.Logging;
using BriteLio.Config.Data.Backend.PersonalPrinting;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.PersonalPrinting;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace BriteLio.Config.Data.Backend.PersonalPrinting
{
	public class ExternFollowMeConfigDataBackend : FileDataBackendBase<FollowMeConfig>, IExternPPConfigBackend
	{
		/// <summary>
		/// One serializer is built once and shared by all instances.
		/// </summary>
		private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(FollowMeConfig));

		public ExternFollowMeConfigDataBackend(ILogService logService, IHost host, ISettings settings)
			: base(logService, host?.FileSystem, settings?.PPFollowMeConfigPath)
		{
			if (host == null) throw new ArgumentNullException(nameof(host));
		}

		protected override FollowMeConfig GetData()
		{
			if (!Exists) return new FollowMeConfig();
			return LoadFile();
		}

		protected override void SetData(FollowMeConfig data)
		{
			SaveFile(data);
		}

		protected FollowMeConfig LoadFile()
		{
			using (var reader = XmlReader.Create(new StringReader(GetFileText())))
				return (FollowMeConfig)Serializer.Deserialize(reader);
		}

		protected void SaveFile(FollowMeConfig data)
		{
			// Leaving out the declaration also avoids the UTF-16 encoding name that a writer over
			// a StringBuilder would put into it.
			var writerSettings = new XmlWriterSettings
			{
				Indent = true,
				IndentChars = "    ",
				Encoding = new UTF8Encoding(false, true),
				OmitXmlDeclaration = true,
			};

			var sb = new StringBuilder();
			using (var writer = XmlWriter.Create(sb, writerSettings))
			{
				Serializer.Serialize(writer, data);
				writer.Flush();
				writer.Close();
			}
			SetFileText(sb.ToString());
		}
	}
}
