/*
 * Opens a read or write stream for a config entry id.
 */
namespace DalroTo.Common.Config
{
    public interface IConfigSource
    {
        System.IO.Stream Read(string id);
        
        System.IO.Stream Write(string id);
    }
}
