/*
 * Serializes to a string through a StringWriter and deserializes strings and streams through one
 * shared reader path, all with a single JsonSerializer built from the given settings.
 */
using System.IO;
using Flurl.Http.Configuration;
using Newtonsoft.Json;

namespace BriteLio.Powershell.Cmdlet
{
    /// <summary>
    /// Flurl's JSON serializer over Newtonsoft, so the hub's models keep their Newtonsoft attributes.
    /// </summary>
    public class CustomJsonSerializer : ISerializer
    {
        private readonly JsonSerializer _serializer;

        public CustomJsonSerializer(JsonSerializerSettings settings)
        {
            _serializer = JsonSerializer.Create(settings);
        }

        public string Serialize(object obj)
        {
            using (var writer = new StringWriter())
            {
                _serializer.Serialize(writer, obj);
                return writer.ToString();
            }
        }

        public T Deserialize<T>(string s) => Deserialize<T>(new StringReader(s));

        /// <summary>
        /// Disposing the JsonTextReader closes its reader by default, so the StreamReader and with
        /// it the caller's stream are closed once reading ends.
        /// </summary>
        public T Deserialize<T>(Stream stream) => Deserialize<T>(new StreamReader(stream));

        private T Deserialize<T>(TextReader reader)
        {
            using (var json = new JsonTextReader(reader))
            {
                return _serializer.Deserialize<T>(json);
            }
        }
    }
}
