// Stand-in for the data types of the Lextm.SharpSnmpLib package (not served by any registry here):
// only the members the configuration service calls, with the BER encoding and decoding that an
// SNMP v1/v2c GET needs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Lextm.SharpSnmpLib
{
    public enum VersionCode { V1 = 0, V2 = 1, V3 = 3 }

    public enum SnmpType
    {
        /// <summary>
        /// Only the types this stub encodes or decodes are listed here; the library's enum also
        /// names IPAddress, Counter32, Gauge32, TimeTicks, Counter64 and the other PDU types.
        /// </summary>
        Integer32 = 0x02, OctetString = 0x04, Null = 0x05, ObjectIdentifier = 0x06, Sequence = 0x30,
        NoSuchObject = 0x80, NoSuchInstance = 0x81, EndOfMibView = 0x82,
        GetRequestPdu = 0xA0, GetResponsePdu = 0xA2
    }

    public interface ISnmpData
    {
        SnmpType TypeCode { get; }
        /// <summary>The content octets, without tag and length.</summary>
        byte[] GetRaw();
    }

    /// <summary>
    /// This Integer32 is built from a long and ToInt32 casts it to int, while the library's
    /// Integer32 is built from an int.
    /// </summary>
    public sealed class Integer32 : ISnmpData, IEquatable<Integer32>
    {
        private readonly long _value;
        public Integer32(long value) { _value = value; }
        public SnmpType TypeCode => SnmpType.Integer32;
        public int ToInt32() => (int)_value;
        public byte[] GetRaw() => Ber.EncodeInteger(_value);
        public override string ToString() => _value.ToString();
        public bool Equals(Integer32 other) => other != null && other._value == _value;
        public override bool Equals(object obj) => Equals(obj as Integer32);
        public override int GetHashCode() => _value.GetHashCode();
    }

    public sealed class OctetString : ISnmpData, IEquatable<OctetString>
    {
        private readonly byte[] _raw;
        public OctetString(string text) : this(Encoding.UTF8.GetBytes(text ?? string.Empty)) { }
        public OctetString(byte[] raw) { _raw = raw ?? new byte[0]; }
        public SnmpType TypeCode => SnmpType.OctetString;
        public byte[] GetRaw() => (byte[])_raw.Clone();
        public override string ToString() => Encoding.UTF8.GetString(_raw);
        public bool Equals(OctetString other) => other != null && other._raw.SequenceEqual(_raw);
        public override bool Equals(object obj) => Equals(obj as OctetString);
        public override int GetHashCode() => ToString().GetHashCode();
    }

    public sealed class Null : ISnmpData
    {
        public SnmpType TypeCode => SnmpType.Null;
        public byte[] GetRaw() => new byte[0];
        public override string ToString() => "Null";
    }

    /// <summary>The agent's "no such object/instance" and "end of MIB view" exceptions (v2c).</summary>
    public sealed class NoSuchObject : ISnmpData
    {
        /// <summary>
        /// One class stands for all three v2c exceptions and tells them apart by TypeCode; the
        /// library has separate NoSuchObject, NoSuchInstance and EndOfMibView classes.
        /// </summary>
        public NoSuchObject(SnmpType typeCode = SnmpType.NoSuchObject) { TypeCode = typeCode; }
        public SnmpType TypeCode { get; }
        public byte[] GetRaw() => new byte[0];
        public override string ToString() => TypeCode.ToString();
    }

    public sealed class ObjectIdentifier : ISnmpData, IEquatable<ObjectIdentifier>
    {
        private readonly uint[] _ids;
        public ObjectIdentifier(string dotted)
            : this(dotted.Trim().TrimStart('.').Split('.').Select(uint.Parse).ToArray()) { }
        public ObjectIdentifier(uint[] ids)
        {
            if (ids.Length < 2) throw new ArgumentException("An OID has at least two parts.", nameof(ids));
            _ids = ids;
        }
        public SnmpType TypeCode => SnmpType.ObjectIdentifier;
        public byte[] GetRaw()
        {
            var ms = new MemoryStream();
            ms.WriteByte((byte)(_ids[0] * 40 + _ids[1]));
            foreach (var id in _ids.Skip(2)) Ber.WriteBase128(ms, id);
            return ms.ToArray();
        }
        internal static ObjectIdentifier FromRaw(byte[] raw)
        {
            var ids = new List<uint> { (uint)(raw[0] / 40), (uint)(raw[0] % 40) };
            uint value = 0;
            for (int i = 1; i < raw.Length; i++)
            {
                value = (value << 7) | (uint)(raw[i] & 0x7F);
                if ((raw[i] & 0x80) == 0) { ids.Add(value); value = 0; }
            }
            return new ObjectIdentifier(ids.ToArray());
        }
        public override string ToString() => string.Join(".", _ids);
        public bool Equals(ObjectIdentifier other) => other != null && other._ids.SequenceEqual(_ids);
        public override bool Equals(object obj) => Equals(obj as ObjectIdentifier);
        public override int GetHashCode() => ToString().GetHashCode();
    }

    /// <summary>One variable binding: an OID and its value (Null in a request).</summary>
    public sealed class Variable
    {
        public Variable(ObjectIdentifier id) : this(id, new Null()) { }
        public Variable(ObjectIdentifier id, ISnmpData data) { Id = id; Data = data; }
        public ObjectIdentifier Id { get; }
        public ISnmpData Data { get; }
        public override string ToString() => $"{Id}: {Data}";
    }

    /// <summary>Basic Encoding Rules: tag, definite length, content.</summary>
    internal static class Ber
    {
        public static byte[] Tlv(int tag, byte[] content)
        {
            var ms = new MemoryStream();
            ms.WriteByte((byte)tag);
            if (content.Length < 0x80) ms.WriteByte((byte)content.Length);
            else
            {
                var len = BitConverter.GetBytes(content.Length).Reverse().SkipWhile(b => b == 0).ToArray();
                ms.WriteByte((byte)(0x80 | len.Length));
                ms.Write(len, 0, len.Length);
            }
            ms.Write(content, 0, content.Length);
            return ms.ToArray();
        }

        public static byte[] Encode(ISnmpData data) => Tlv((int)data.TypeCode, data.GetRaw());

        public static byte[] Sequence(int tag, params byte[][] items) => Tlv(tag, items.SelectMany(i => i).ToArray());

        /// <summary>Two's complement, big endian, shortest form.</summary>
        public static byte[] EncodeInteger(long value)
        {
            var bytes = BitConverter.GetBytes(value).Reverse().ToList();
            while (bytes.Count > 1 && ((bytes[0] == 0 && bytes[1] < 0x80) || (bytes[0] == 0xFF && bytes[1] >= 0x80)))
                bytes.RemoveAt(0);
            return bytes.ToArray();
        }

        public static void WriteBase128(Stream s, uint value)
        {
            var groups = new Stack<byte>();
            groups.Push((byte)(value & 0x7F));
            while ((value >>= 7) > 0) groups.Push((byte)(0x80 | (value & 0x7F)));
            foreach (var b in groups) s.WriteByte(b);
        }

        /// <summary>Reads one TLV at pos; returns the tag and its content, and moves pos past it.</summary>
        public static (int tag, byte[] content) Read(byte[] buffer, ref int pos)
        {
            int tag = buffer[pos++];
            int length = buffer[pos++];
            if ((length & 0x80) != 0)
            {
                int count = length & 0x7F;
                length = 0;
                for (int i = 0; i < count; i++) length = (length << 8) | buffer[pos++];
            }
            if (pos + length > buffer.Length) throw new InvalidDataException("Truncated BER data.");
            var content = new byte[length];
            Array.Copy(buffer, pos, content, 0, length);
            pos += length;
            return (tag, content);
        }

        public static List<(int tag, byte[] content)> ReadAll(byte[] buffer)
        {
            var items = new List<(int, byte[])>();
            int pos = 0;
            while (pos < buffer.Length) items.Add(Read(buffer, ref pos));
            return items;
        }

        public static long DecodeInteger(byte[] raw, bool unsigned = false)
        {
            long value = raw.Length > 0 && (raw[0] & 0x80) != 0 && !unsigned ? -1 : 0;
            foreach (var b in raw) value = (value << 8) | b;
            return value;
        }

        /// <summary>Values of other types (IpAddress, Counter32, Gauge32, TimeTicks, Counter64) keep their
        /// content octets, except the unsigned numbers, which come back as numbers.</summary>
        public static ISnmpData Decode(int tag, byte[] content)
        {
            switch (tag)
            {
                case 0x02: return new Integer32(DecodeInteger(content));
                // Counter32, Gauge32, TimeTicks and Counter64 are decoded as unsigned numbers and
                // returned as Integer32 here, while the library returns Counter32, Gauge32,
                // TimeTicks and Counter64 objects.
                case 0x41: case 0x42: case 0x43: case 0x46: return new Integer32(DecodeInteger(content, true));
                case 0x05: return new Null();
                case 0x06: return ObjectIdentifier.FromRaw(content);
                case 0x80: case 0x81: case 0x82: return new NoSuchObject((SnmpType)tag);
                // An IpAddress (tag 0x40) comes back here as an OctetString holding its raw
                // content octets, while the library returns an IP object for it.
                default: return new OctetString(content);
            }
        }
    }
}
