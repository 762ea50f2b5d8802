/*
 * Contract for a store that holds one Data object of a type with a public parameterless
 * constructor.
 */
namespace DalroTo.BriteLio.Config.Data.Backend
{
    public interface IDataBackend<TObj> where TObj : class, new()
    {
        TObj Data { get; set; }
    }
}
