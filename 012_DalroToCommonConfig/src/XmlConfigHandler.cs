/*
 * Serializes config values as XML with XmlSerializer, one entry per type and key. Each load or
 * save is a short-circuit chain of virtual steps: a gate, opening a reader or writer on the
 * source's stream, building a serializer, then the conversion. The first step that returns false
 * sends the chain to Fail. The gates return the fallback flag, so this handler acts only on the
 * second pass of ConfigService.TryLoad.
 */
using System.Xml.Serialization;
using System.Xml;

namespace DalroTo.Common.Config
{
    public class XmlConfigHandler : IConfigHandler
    {
        public static readonly IConfigHandler Default = new XmlConfigHandler();

        public bool TryLoad(IConfigSource s, System.Type type, string key, bool fallback, out object value)
        {
            // && binds tighter than ||, so Fail runs only when a step returns false; exceptions
            // thrown by a step, such as XmlSerializer's on malformed XML, propagate instead.
            return (ShouldLoad(s, type, key, fallback) 
                       && GetReader(s, type, key, fallback, out var rdr)
                       && GetSerializer(s, type, key, fallback, rdr, out var ser)
                       && Deserialize(s, type, key, fallback, rdr, ser, out value)
                    || Fail(s, type, key, fallback, out value));
        }
        
        public bool TrySave(IConfigSource s, System.Type type, string key, bool fallback, object value)
        {
            return (ShouldSave(s, type, key, fallback, value)
                       && GetWriter(s, type, key, fallback, out var wrt)
                       && GetSerializer(s, type, key, fallback, wrt, out var ser)
                       && Serialize(s, type, key, fallback, wrt, ser, value)
                       || Fail(s, type, key, fallback, value));
        }
        
        protected virtual bool ShouldSave(IConfigSource s, System.Type type, string key, bool fallback, object value)
        {
            return fallback;
        }
        
        protected virtual bool ShouldLoad(IConfigSource s, System.Type type, string key, bool fallback)
        {
            return fallback;
        }
        

        protected virtual bool Serialize(IConfigSource s, System.Type type, string key, bool fallback, XmlWriter wrt, XmlSerializer ser, object value)
        {
            // Disposing the writer also closes the source's stream, because it was created with
            // CloseOutput.
            using (wrt)
            {
                ser.Serialize(wrt, value);
                wrt.Flush();
                return true;
            }
        }

        protected virtual bool Deserialize(IConfigSource s, System.Type type, string key, bool fallback, XmlReader rdr, XmlSerializer ser, out object value)
        {
            // Disposing the reader closes the source's stream through CloseInput, even if
            // deserialization throws.
            using (rdr)
            {
                value = ser.Deserialize(rdr);
                return true;
            }
        }

        protected virtual bool GetSerializer(IConfigSource s, System.Type type, string key, bool fallback, XmlWriter wrt, out XmlSerializer ser)
        {
            // The constructor never yields null, so this returns true unless it throws, for
            // example for a type XmlSerializer cannot handle.
            ser = new XmlSerializer(type);
            return ser != null;
        }

        protected virtual bool GetSerializer(IConfigSource s, System.Type type, string key, bool fallback, XmlReader rdr, out XmlSerializer ser)
        {
            ser = new XmlSerializer(type);
            return ser != null;
        }

        protected virtual bool GetReader(IConfigSource s, System.Type type, string key, bool fallback, out XmlReader rdr)
        {
            var id = this.GetId( type, key);
            var stream = s.Read(id);
            // A null stream means the source has no entry, which ends the load chain.
            rdr = (stream is null ? null : XmlReader.Create(stream, new XmlReaderSettings() { CloseInput = true }));
            return rdr != null;
        }

        protected virtual bool GetWriter(IConfigSource s, System.Type type, string key, bool fallback, out XmlWriter wrt)
        {
            var id = this.GetId( type, key);
            var stream = s.Write(id);
            wrt = (stream is null 
                ? null 
                : System.Xml.XmlWriter.Create(stream, new XmlWriterSettings()
                                                {
                                                    Encoding = new System.Text.UTF8Encoding(false, true),
                                                    Indent = true,
                                                    IndentChars = "    ",
                                                    OmitXmlDeclaration= true,
                                                    CloseOutput = true
                                                }));
            return wrt != null;
        }

        protected virtual bool Fail(IConfigSource s, System.Type type, string key, bool fallback, out object value)
        {
            // Value types get their zero value; reference types get null.
            value = type.GetDefault();
            return false;
        }

        protected virtual bool Fail(IConfigSource s, System.Type type, string key, bool fallback, object value)
        {
            return false;
        }


        protected virtual string GetId(System.Type type, string key)
        {
            // Example: type System.Int32 with key "port" gives "System.Int32-port", which
            // FolderConfigSource stores as System.Int32-port.config in its folder.
            return string.Format("{0}-{1}", type.FullName, key);
        }
    }
}
