/*
 * Defines the load/save contract shared by configuration backends. Its internal extension adds old
 * and new hash queries plus IsNew and CanSave checks.
 */
namespace DalroTo.BriteLio.Config.Data.Backend
{
    public interface IDataBackend<TObj> where TObj : class, new()
    {
        TObj LoadData();

        void SaveData(TObj value);
    }

    public interface IInternDataBackend<TObj> : IDataBackend<TObj> where TObj : class, new()
    {
        int? GetNewHash(TObj data);

        int? GetOldHash(TObj data);

        bool IsNew(TObj data);

        bool CanSave(TObj data);        
    }
}
