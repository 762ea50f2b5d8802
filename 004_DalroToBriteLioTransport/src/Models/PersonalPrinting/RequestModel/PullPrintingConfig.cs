/*
 * Holds pull printing settings: a server URI, a password and a job handling mode.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using DalroTo.BriteLio.Common.Attribute.Validation;
using DalroTo.BriteLio.Common.Extension;
using DalroTo.BriteLio.Transport.Translation;

namespace DalroTo.BriteLio.Transport.Models.PersonalPrinting.RequestModel
{
    public class PullPrintingConfig : ModelBase
    {
        /// <summary>
        /// When Uri is set, it must be an absolute http or https URI with a host. A default address
        /// is preset.
        /// </summary>
        [UriAttribute(Kind = System.UriKind.Absolute, RequireHost = true, Schemes = new[] { System.Uri.UriSchemeHttp, System.Uri.UriSchemeHttps })]
        public string Uri { get; set; } = "https://pp2.pullprint.example/";

        public string Password { get; set; }

        public JobHandlingMode JobMode { get; set; }
    }
}
