/*
 * Creates a new IContainer on which services can be registered.
 */
namespace DalroTo.Common.Execution.IOC
{
    public interface ICompositor
    {
        IContainer Create();
    }
}
