/*
 * Empty ITaskContext implementation with no members of its own.
 */
using DalroTo.BriteLio.Common.Tasks;

namespace DalroTo.BriteLio.Config.Data.Manager
{
    public class AdditionalTaskContext : ITaskContext
    {
    }
}
