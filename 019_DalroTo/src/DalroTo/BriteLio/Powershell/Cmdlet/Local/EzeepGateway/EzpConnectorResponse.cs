/*
 * Deserialization target for a JSON object with count, next, previous and results keys; Results
 * starts empty, so a missing results key leaves an empty array rather than null.
 */
namespace DalroTo.BriteLio.Powershell.Cmdlet.Local.EzeepGateway
{
    using Newtonsoft.Json;

    public class EzpConnectorResponse
    {
        [JsonProperty("count")]
        public int Count;

        [JsonProperty("next")]
        public string Next;

        [JsonProperty("previous")]
        public string Previous;

        [JsonProperty("results")]
        public EzpConnector[] Results = new EzpConnector[] {};
    }    
}
