// Stand-in for a network printer's SNMP agent: answers SNMP v1 and v2c GetRequests on UDP
// 127.0.0.1:<port> with the values of the OIDs it is started with, for its community only; other
// requests (v3, other communities) get no answer. It uses the BER code of the SharpSnmpLib
// stand-in and prints a line for each request it answers.
//   dotnet SnmpPrinter.dll <port> <community> <oid>=<value>...
// A value is int:<number> (INTEGER), hex:<octets> (OCTET STRING, e.g. BITS) or text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Lextm.SharpSnmpLib;

var community = args[1];
var values = args.Skip(2).Select(a => a.Split('=', 2)).ToDictionary(a => new ObjectIdentifier(a[0]), a => Value(a[1]));
using var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, int.Parse(args[0])));
Console.WriteLine($"SNMP printer on {udp.Client.LocalEndPoint}, community {community}, {values.Count} OIDs");
while (true)
{
    var remote = new IPEndPoint(IPAddress.Any, 0);
    var reply = Answer(udp.Receive(ref remote));
    if (reply != null)
        udp.Send(reply, reply.Length, remote);
}

static ISnmpData Value(string text) =>
    text.StartsWith("int:") ? new Integer32(long.Parse(text[4..])) :
    text.StartsWith("hex:") ? new OctetString(Convert.FromHexString(text[4..])) :
    new OctetString(text);

byte[] Answer(byte[] request)
{
    try
    {
        var message = Ber.ReadAll(Ber.ReadAll(request)[0].content);
        var version = Ber.DecodeInteger(message[0].content);
        if (version > 1 || new OctetString(message[1].content).ToString() != community || message[2].tag != (int)SnmpType.GetRequestPdu)
            return null;
        var pdu = Ber.ReadAll(message[2].content);
        var oids = Ber.ReadAll(pdu[3].content).Select(vb => ObjectIdentifier.FromRaw(Ber.ReadAll(vb.content)[0].content)).ToList();
        // v1 answers an unknown OID with noSuchName (2) and its index; v2c with noSuchObject in place.
        var missing = oids.FindIndex(o => !values.ContainsKey(o)) + 1;
        var noSuchName = version == 0 && missing > 0;
        var varbinds = oids.Select(o => Ber.Sequence(0x30, Ber.Encode(o),
            Ber.Encode(values.TryGetValue(o, out var v) ? v : noSuchName ? new Null() : new NoSuchObject()))).ToArray();
        Console.WriteLine($"GET v{(version == 0 ? "1" : "2c")} {string.Join(" ", oids)}{(noSuchName ? $": noSuchName at {missing}" : "")}");
        return Ber.Sequence(0x30, Ber.Encode(new Integer32(version)), Ber.Encode(new OctetString(community)),
            Ber.Sequence((int)SnmpType.GetResponsePdu, Ber.Tlv(0x02, pdu[0].content),
                Ber.Encode(new Integer32(noSuchName ? 2 : 0)), Ber.Encode(new Integer32(noSuchName ? missing : 0)),
                Ber.Sequence(0x30, varbinds)));
    }
    catch (Exception e)
    {
        Console.WriteLine($"unreadable request: {e.Message}");
        return null;
    }
}
