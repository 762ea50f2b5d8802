using BriteLio.Common.Attribute.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Transport.Models.PersonalPrinting.RequestModel
{
    /// <summary>
    /// One personal printing server address. It must be present and be an absolute http or https
    /// URI with a host.
    /// </summary>
    public class PPService : ModelBase
    {
        [Required(ErrorMessage = "ERROR_FIELD_IS_REQUIRED")]
        [Uri(RequireHost = true, Schemes = new[] { "http", "https" }, Kind = System.UriKind.Absolute)]
        public String ServerUri { get; set; } = "https://dalroto-personal-printing-server";

        public PPService() { }

        /// <summary>
        /// Stores uri unchecked; the attributes apply only when the model is validated.
        /// </summary>
        public PPService(string uri)
        {
            ServerUri = uri;
        }
    }
}
