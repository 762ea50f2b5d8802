#region using

using System;

#endregion

namespace DalroTo.BriteLio.Config.Data.Manager
{
    /// <summary>
    ///     Interface for data that can be manipulated by a manager.
    /// </summary>
    /// <typeparam name="TObj"> </typeparam>
    public interface IDataManagerAction<TObj> : IDisposable where TObj : class
    {
        /// <summary>
        /// Data is settable within an action block, and Cancel reverts it to the block begin or the
        /// last commit. The interface is IDisposable, so each action object should be disposed.
        /// </summary>
        TObj Data { get; set; }

        /// <summary>
        ///     Reject changes since last action block begin or last commit
        /// </summary>
        void Cancel();
    }
}
