using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DalroTo.LorriVel.Discovery.Backend.Command
{
    /// <summary>
    /// One discovery message as it goes over UDP: the message type as two bytes in network order,
    /// the length of the text as two bytes in network order, then the text in UTF-8, its fields
    /// joined by ','.
    /// </summary>
    internal class CommandHelper
    {
        private const int HeaderLength = 4;

        private static readonly Encoding TextEncoding = new UTF8Encoding(false, true);

        public CommandHelper(MsgType msgType, params string[] fields)
            : this((ushort)msgType, string.Join(",", fields))
        {
        }

        private CommandHelper(ushort msgTypeValue, string msgText)
        {
            MsgTypeValue = msgTypeValue;
            MsgText = msgText;
        }

        public ushort MsgTypeValue { get; }

        public string MsgText { get; }

        public byte[] GetBytes()
        {
            var text = TextEncoding.GetBytes(MsgText);
            var bytes = new byte[HeaderLength + text.Length];
            bytes[0] = (byte)(MsgTypeValue >> 8);
            bytes[1] = (byte)MsgTypeValue;
            bytes[2] = (byte)(text.Length >> 8);
            bytes[3] = (byte)text.Length;
            Array.Copy(text, 0, bytes, HeaderLength, text.Length);
            return bytes;
        }

        /// <summary>
        /// Returns null for anything that is not one whole message: an empty receive, too few
        /// bytes, a length that does not match, or text that is not UTF-8.
        /// </summary>
        public static CommandHelper Parse(IEnumerable<byte> data)
        {
            var bytes = data as byte[] ?? data?.ToArray();
            if (bytes == null || bytes.Length < HeaderLength)
                return null;

            var length = bytes[2] << 8 | bytes[3];
            if (bytes.Length != HeaderLength + length)
                return null;

            try
            {
                return new CommandHelper((ushort)(bytes[0] << 8 | bytes[1]), TextEncoding.GetString(bytes, HeaderLength, length));
            }
            catch (DecoderFallbackException)
            {
                return null;
            }
        }
    }
}
