/*
 * Reads and writes the Follow Me configuration file as XML serialized from FollowMeConfig. Loading
 * returns a default FollowMeConfig when the file is missing and otherwise deserializes the file
 * text. Saving serializes with four-space indentation and no XML declaration, then passes the
 * string to the base class to write.
 */
namespace DalroTo.BriteLio.Config.Data.Backend.PersonalPrinting.Service
{
    using System;
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;

    using DalroTo.BriteLio.Common.Logging;
    using DalroTo.BriteLio.Config.Hosting;
    using DalroTo.BriteLio.Transport.Models.PersonalPrinting;

    /// <summary>
    /// basic implementation for reading Follow Me Config file
    /// </summary>
    public class ExternFollowMeConfigDataBackend : FileDataBackendBase<FollowMeConfig>, IExternPPConfigBackend
    {
        /// <summary>
        /// Built once and shared by all instances, so the serializer for FollowMeConfig is not
        /// recreated on each load or save.
        /// </summary>
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(FollowMeConfig));
        public ExternFollowMeConfigDataBackend(ILogService logService, IHost host, ISettings settings)
            : base(logService, host?.FileSystem, settings?.PPFollowMeConfigPath)
        {
            if (host == null)
            {
                throw new ArgumentNullException(nameof(host));
            }
        }

        protected override FollowMeConfig GetData()
        {
            if (!this.Exists)
            {
                return new FollowMeConfig();
            }

            return LoadFile();
        }

        protected override void SetData(FollowMeConfig data)
        {
            SaveFile(data);
        }

        protected FollowMeConfig LoadFile()
        {
            // Deserializes the whole file text read through the base class; the reader is disposed
            // afterwards.
            using (XmlReader xmlReader = XmlReader.Create(new StringReader(GetFileText())))
            {
                return (FollowMeConfig)Serializer.Deserialize(xmlReader);
            }
        }

        protected void SaveFile(FollowMeConfig data)
        {
            // With a StringBuilder as the target, the writer produces text, so the bytes stored on
            // disk are decided by SetFileText.
            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings
            {
                Indent = true,
                IndentChars = "    ",
                Encoding = new UTF8Encoding(false, true),
                OmitXmlDeclaration = true,
            };

            var writerStringBuilder = new StringBuilder();
            using (XmlWriter xmlWriter = XmlWriter.Create(writerStringBuilder, xmlWriterSettings))
            {
                Serializer.Serialize(xmlWriter, data);

                // Output is flushed and the writer closed inside the block, so the builder holds
                // the complete document before it is read below.
                xmlWriter.Flush();
                xmlWriter.Close();
            }

            SetFileText(writerStringBuilder.ToString());
        }
    }
}
