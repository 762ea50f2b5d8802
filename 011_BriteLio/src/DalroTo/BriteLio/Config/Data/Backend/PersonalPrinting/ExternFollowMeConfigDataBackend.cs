/*
 * Stores a FollowMeConfig as an XML file at the path from PPFollowMeConfigPath, using the base
 * class's file helpers for existence checks and text reading and writing. GetData returns a fresh
 * default config when the file does not exist and otherwise deserializes the file text. SetData
 * serializes the config with indentation and no XML declaration, then writes the result back as
 * the file's whole text.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Transport.Models.PersonalPrinting;

namespace DalroTo.BriteLio.Config.Data.Backend.PersonalPrinting
{
    public class ExternFollowMeConfigDataBackend : FileDataBackendBase<FollowMeConfig>, IExternPPConfigBackend
    {
        /// <summary>
        /// One serializer is shared by every instance of this backend.
        /// </summary>
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(FollowMeConfig));

        public ExternFollowMeConfigDataBackend(IHost host, ISettings settings)
            : base(host?.FileSystem, settings?.PPFollowMeConfigPath)
        {
            // The base call uses ?. so a null host gets through argument evaluation and is
            // rejected here with ArgumentNullException.
            if (host == null) throw new ArgumentNullException(nameof(host));
        }

        protected override FollowMeConfig GetData()
        {
            // A missing file is not an error: callers get a default config and no read is
            // attempted.
            if (!Exists) return new FollowMeConfig();
            return LoadFile();
        }

        protected override void SetData(FollowMeConfig data)
        {
            SaveFile(data);
        }

        protected FollowMeConfig LoadFile()
        {
            using(var reader = XmlReader.Create(new StringReader(GetFileText())))
                return (FollowMeConfig)Serializer.Deserialize(reader);
        }

        protected void SaveFile(FollowMeConfig data)
        {
            var settings = new XmlWriterSettings
            {
                Indent = true,
                IndentChars = @"    ",
                Encoding = new UTF8Encoding(false, true),
                OmitXmlDeclaration = true,
            };
            var builder = new StringBuilder();
            using (var writer = XmlWriter.Create(builder, settings))
            {
                Serializer.Serialize(writer, data);
                // Flushing and closing inside the using block makes the builder hold the complete
                // XML before ToString reads it.
                writer.Flush(); writer.Close();
            }
            SetFileText(builder.ToString());
        }
    }
}
