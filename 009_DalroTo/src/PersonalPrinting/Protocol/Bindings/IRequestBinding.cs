/*
 * Declares one method that builds a WebRequest from a ClientRequest model.
 */
using System.Net;
using DalroTo.PersonalPrinting.Protocol.Models.Requests;

namespace DalroTo.PersonalPrinting.Protocol.Bindings
{
	public interface IRequestBinding
	{
		WebRequest GetRequest(ClientRequest Request);
	}
}
