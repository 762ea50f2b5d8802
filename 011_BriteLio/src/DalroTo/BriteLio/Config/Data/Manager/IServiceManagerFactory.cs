/*
 * Creates service data managers and takes them back through Release.
 */
namespace DalroTo.BriteLio.Config.Data.Manager
{
    public interface IServiceManagerFactory
    {
        IServiceDataManager Create();
        void Release(IServiceDataManager backend);
    }
}
