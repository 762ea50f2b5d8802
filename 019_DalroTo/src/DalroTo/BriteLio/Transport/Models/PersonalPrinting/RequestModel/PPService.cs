/*
 * Holds one server address, set through the constructor or left null by the parameterless one.
 */
namespace DalroTo.BriteLio.Transport.Models.PersonalPrinting.RequestModel
{
	using System;
	using System.ComponentModel.DataAnnotations;
	using Common.Attribute.Validation;

	public class PPService : ModelBase
	{
		/// <summary>
		/// ServerUri is required and, per the Uri attribute, must be an absolute http or https
		/// address with a host.
		/// </summary>
		[Uri(Kind = UriKind.Absolute, RequireHost = true, Schemes = new[] { Uri.UriSchemeHttp, Uri.UriSchemeHttps })]
		[Required]
		public string ServerUri { get; set; }

		public PPService()
		{
		}

		public PPService(string uri)
		{
			ServerUri = uri;
		}
	}
}
