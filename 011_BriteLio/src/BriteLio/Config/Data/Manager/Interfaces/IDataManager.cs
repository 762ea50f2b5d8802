/*
 * Data managers run caller code inside an action object that exposes the data and can be cancelled
 * and disposed. Action returns either the callback's result or the data, and GetData reads the
 * data directly.
 */
using System;
using BriteLio.Config.Hosting;

namespace BriteLio.Config.Data.Manager.Interfaces
{
    public interface IDataManagerAction<TObj> : IDisposable
        where TObj: class
    {
        TObj Data { get; set; }
        void Cancel();
    }

    public interface IDataManager<TObj> where TObj : class
    {
        TResult Action<TResult>(Func<IDataManagerAction<TObj>, TResult> actioncall = null, bool uninitialized = false);
        TObj Action(Action<IDataManagerAction<TObj>> actioncall = null, bool uninitialized = false);
        TObj GetData();
    }
}
