namespace BriteLio.Config.Data.Backend
{
    /// <summary>
    /// Default structure for reading an writing data.
    /// </summary>
    /// <typeparam name="TObj">The model to communicate with</typeparam>
    public interface IDataBackend<TObj>
        where TObj: class, new()
    {
        TObj LoadData();
        void SaveData(TObj value);
    }

    /// <summary>
    /// Adds hash checks and a save check on top of load and save. Both hashes are nullable, so
    /// callers must handle a missing value.
    /// </summary>
    public interface IInternalDataBackend<TObj> : IDataBackend<TObj>
       where TObj : class, new()
    {
        int? GetNewHash(TObj data);
        int? GetOldHash(TObj data);
        bool IsNew(TObj data);

        bool CanSave(TObj data);
    }

    /// <summary>
    /// A backend that reads and writes the device's own files and services.
    /// </summary>
    public interface IExternalDataBackend<TObj> : IDataBackend<TObj>
       where TObj : class, new()
    {
    }


}
