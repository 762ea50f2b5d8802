/*
 * Contract for the reader service: start it, list known reader names, build a reader by name and
 * register observers.
 */
namespace DalroTo.Common.SCard
{
    public interface IService : System.IDisposable
    {
        void Init();

        string[] ListReaders();

        IReader GetReader(string name);

        void Register(IReaderObserver observer);
    }
}
