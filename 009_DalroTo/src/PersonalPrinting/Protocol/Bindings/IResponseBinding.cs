/*
 * Declares how a ServerResponse model is filled, either from an exception or from a received
 * WebResponse.
 */
using System;
using System.Net;
using DalroTo.PersonalPrinting.Protocol.Models.Responses;

namespace DalroTo.PersonalPrinting.Protocol.Bindings
{
	public interface IResponseBinding
	{
		void SetError(ServerResponse Response, Exception x);
		void SetResponse(ServerResponse Response, WebResponse response);
	}
}
