/*
 * Base request holding the language and user-agent values; they are marked XHeader, with header
 * names in Description.
 */
using DalroTo.PersonalPrinting.Protocol.Models.Attributes;

namespace DalroTo.PersonalPrinting.Protocol.Models.Requests {
    public class ClientRequest {

        [XHeader]
        [Description("X-Lang-ID")]
        public string LangId { get; set; }

        [XHeader]
        [Description("X-FMP-User-Agent")]
        public string UserAgent { get; set; }

        protected ClientRequest() { }
    }
}
