// Stand-in for the messaging part of the Lextm.SharpSnmpLib package (not served by any registry
// here): v1/v2c GET over UDP is done for real; v3 (user-based security) is a plain stand-in whose
// engine discovery always fails the way an agent that never answers does, with a TimeoutException.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Lextm.SharpSnmpLib.Security;

namespace Lextm.SharpSnmpLib.Messaging
{
    public class TimeoutException : System.TimeoutException
    {
        public TimeoutException(string message) : base(message) { }
    }

    public interface ISnmpPdu
    {
        Integer32 ErrorStatus { get; }
        Integer32 ErrorIndex { get; }
        IList<Variable> Variables { get; }
    }

    public interface ISnmpMessage
    {
        VersionCode Version { get; }
        ISnmpPdu Pdu();
    }

    internal sealed class Pdu : ISnmpPdu
    {
        public Integer32 RequestId { get; set; }
        public Integer32 ErrorStatus { get; set; }
        public Integer32 ErrorIndex { get; set; }
        public IList<Variable> Variables { get; set; }
    }

    internal sealed class Message : ISnmpMessage
    {
        private readonly Pdu _pdu;
        public Message(VersionCode version, Pdu pdu) { Version = version; _pdu = pdu; }
        public VersionCode Version { get; }
        public ISnmpPdu Pdu() => _pdu;
    }

    /// <summary>The v3 discovery report; the stand-in never receives one.</summary>
    public sealed class ReportMessage : ISnmpMessage
    {
        private ReportMessage() { }
        public VersionCode Version => VersionCode.V3;
        /// <summary>
        /// Pdu throws here, while the library's report message returns its PDU.
        /// </summary>
        public ISnmpPdu Pdu() => throw new NotSupportedException();
    }

    public sealed class Discovery
    {
        /// <summary>
        /// This always throws without sending anything, while the library's Discovery sends a
        /// discovery request and returns the agent's report.
        /// </summary>
        public ReportMessage GetResponse(int timeout, IPEndPoint receiver) =>
            throw new TimeoutException($"SNMPv3 discovery of {receiver}: no report within {timeout} ms (v3 is not supported by this stand-in).");
    }

    public sealed class GetRequestMessage : ISnmpMessage
    {
        /// <summary>
        /// Every argument but version is ignored here, while the library builds and secures a v3
        /// request from them.
        /// </summary>
        public GetRequestMessage(VersionCode version, int messageId, int requestId, OctetString userName,
            IList<Variable> variables, IPrivacyProvider privacy, int maxMessageSize, ISnmpMessage report)
        {
            Version = version;
        }

        public VersionCode Version { get; }
        public ISnmpPdu Pdu() => throw new NotSupportedException();

        /// <summary>
        /// This fails at once without sending, while the library sends the request and awaits the
        /// agent's reply.
        /// </summary>
        public Task<ISnmpMessage> GetResponseAsync(IPEndPoint receiver) =>
            Task.FromException<ISnmpMessage>(new TimeoutException($"SNMPv3 request to {receiver}: no response (v3 is not supported by this stand-in)."));
    }

    public static class Messenger
    {
        private static int _requestId = new Random().Next(1, int.MaxValue / 2);

        public static int NextRequestId => Interlocked.Increment(ref _requestId);
        public static int NextMessageId => Interlocked.Increment(ref _requestId);
        public static int MaxMessageSize => 0xFFE3;

        public static Discovery GetNextDiscovery(SnmpType type) => new Discovery();

        /// <summary>
        /// Sends one GetRequest (v1 or v2c) and waits for the GetResponse with the same request id.
        /// An error status in the reply throws; the caller bounds the wait.
        /// </summary>
        public static async Task<IList<Variable>> GetAsync(VersionCode version, IPEndPoint endpoint, OctetString community, IList<Variable> variables)
        {
            if (version == VersionCode.V3) throw new NotSupportedException("Use GetRequestMessage for SNMPv3.");
            int requestId = NextRequestId;
            var varbinds = variables.Select(v => Ber.Sequence(0x30, Ber.Encode(v.Id), Ber.Encode(new Null()))).ToArray();
            var request = Ber.Sequence(0x30,
                Ber.Encode(new Integer32((int)version)),
                Ber.Encode(community),
                Ber.Sequence((int)SnmpType.GetRequestPdu,
                    Ber.Encode(new Integer32(requestId)), Ber.Encode(new Integer32(0)), Ber.Encode(new Integer32(0)),
                    Ber.Sequence(0x30, varbinds)));

            using (var udp = new UdpClient(endpoint.AddressFamily))
            {
                await udp.SendAsync(request, request.Length, endpoint).ConfigureAwait(false);
                while (true)
                {
                    var received = await udp.ReceiveAsync().ConfigureAwait(false);
                    var pdu = Parse(received.Buffer);
                    if (pdu == null || pdu.RequestId.ToInt32() != requestId) continue;
                    if (pdu.ErrorStatus.ToInt32() != 0)
                        throw new InvalidOperationException($"SNMP error status {pdu.ErrorStatus} at index {pdu.ErrorIndex} from {endpoint}.");
                    return pdu.Variables;
                }
            }
        }

        /// <summary>Reads a v1/v2c message; null when it is not a GetResponse.</summary>
        private static Pdu Parse(byte[] buffer)
        {
            var message = Ber.ReadAll(Ber.ReadAll(buffer)[0].content);
            var pduTlv = message[2];
            if (pduTlv.tag != (int)SnmpType.GetResponsePdu) return null;
            var fields = Ber.ReadAll(pduTlv.content);
            var variables = Ber.ReadAll(fields[3].content).Select(vb =>
            {
                var pair = Ber.ReadAll(vb.content);
                return new Variable(ObjectIdentifier.FromRaw(pair[0].content), Ber.Decode(pair[1].tag, pair[1].content));
            }).ToList();
            return new Pdu
            {
                RequestId = new Integer32(Ber.DecodeInteger(fields[0].content)),
                ErrorStatus = new Integer32(Ber.DecodeInteger(fields[1].content)),
                ErrorIndex = new Integer32(Ber.DecodeInteger(fields[2].content)),
                Variables = variables
            };
        }
    }
}
