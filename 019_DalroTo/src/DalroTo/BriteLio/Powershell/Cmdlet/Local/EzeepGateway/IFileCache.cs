/*
 * Saves one value of type T and loads it back.
 */
namespace DalroTo.BriteLio.Powershell.Cmdlet.Local.EzeepGateway;

public interface IFileCache<T> {
    void Save(T data);
    T Load();
}
