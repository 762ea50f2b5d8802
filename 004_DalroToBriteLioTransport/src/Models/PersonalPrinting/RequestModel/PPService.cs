/*
 * Describes one personal printing server by its URI. The URI is required and must be an absolute
 * http or https URI with a host.
 */
using System;
using System.ComponentModel.DataAnnotations;
using DalroTo.BriteLio.Common.Attribute.Validation;
using DalroTo.BriteLio.Common.Extension;
using DalroTo.BriteLio.Transport.Translation;

namespace DalroTo.BriteLio.Transport.Models.PersonalPrinting.RequestModel
{
    public class PPService : ModelBase
    {
        
        [Required]
        [UriAttribute(Kind = System.UriKind.Absolute, RequireHost = true, Schemes = new[] { System.Uri.UriSchemeHttp, System.Uri.UriSchemeHttps })]
        public string ServerUri { get; set; }

        public PPService()
        {
        }

        /// <summary>
        /// Sets ServerUri directly. The URI is checked only when the model is validated.
        /// </summary>
        public PPService(string uri)
        {
            ServerUri = uri;
        }
    }
}
