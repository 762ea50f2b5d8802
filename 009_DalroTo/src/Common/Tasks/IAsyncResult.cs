/*
 * Extends the standard async result with GetResult, which returns the typed value.
 */
namespace DalroTo.Common.Tasks
{
	public interface IAsyncResult<TResult> : System.IAsyncResult
	{
		TResult GetResult();
	}
}
