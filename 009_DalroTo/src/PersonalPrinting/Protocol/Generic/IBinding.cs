/*
 * Bind overloads fill a ref WebRequest from a request model, or a ref response model from a
 * WebResponse or an exception; Call takes a request and a response factory.
 */
using System;
using System.Net;
using DalroTo.Common.Tasks;

namespace DalroTo.PersonalPrinting.Protocol.Generic
{
	public interface IBinding
	{
		bool Bind<TRequest>(TRequest requestModel, ref WebRequest webRequest);
		bool Bind<TResponse>(ref TResponse responseModel, WebResponse response);
		bool Bind<TResponse>(ref TResponse responseModel, Exception exception);

		IAsyncResult<TResponse> Call<TRequest, TResponse>(TRequest requestModel, Func<TResponse> responseFactory);
	}
}
