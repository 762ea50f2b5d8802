// Stand-in for the PipeMethodCalls.NetJson package (not served): JSON for the pipe's messages,
// written with Newtonsoft.Json.
using System;
using System.Text;
using Newtonsoft.Json;

namespace PipeMethodCalls.NetJson
{
    public class NetJsonPipeSerializer : IPipeSerializer
    {
        public byte[] Serialize(object value) => Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));

        public object Deserialize(byte[] data, Type type) => JsonConvert.DeserializeObject(Encoding.UTF8.GetString(data), type);
    }
}
