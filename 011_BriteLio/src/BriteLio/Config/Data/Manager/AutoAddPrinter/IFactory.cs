/*
 * Creates instances of T and takes them back through Release.
 */
namespace BriteLio.Config.Data.Manager.AutoAddPrinter
{
    public interface IFactory<T>
    {
        T Create();
        void Release(T manager);
    }
}
