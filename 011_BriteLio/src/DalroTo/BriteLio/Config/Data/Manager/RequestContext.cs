/*
 * Empty IRequestContext implementation that adds no members or state.
 */
using DalroTo.BriteLio.Config.Data.Manager.Interfaces;

namespace DalroTo.BriteLio.Config.Data.Manager
{
    public class RequestContext : IRequestContext
    {
    }
}
