/*
 * Declares four Run overloads: actions and state callbacks return a plain async result, and
 * functions return a typed one.
 */
using System;
using System.Threading;

namespace DalroTo.Common.Tasks
{
	public interface ITaskRunner
	{
		System.IAsyncResult Run(Action action);
		System.IAsyncResult Run(WaitCallback action, object state);
		IAsyncResult<T> Run<T>(Func<T> function);
		IAsyncResult<T> Run<T>(Func<object, T> function, object state);
	}
}
