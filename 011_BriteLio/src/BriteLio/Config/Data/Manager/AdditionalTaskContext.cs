/*
 * Empty task context that implements ITaskContext and holds no state.
 */
using BriteLio.Common.Tasks;

namespace BriteLio.Config.Data.Manager
{
	public class AdditionalTaskContext : ITaskContext
	{

		public AdditionalTaskContext()
		{
		}


	}

}
