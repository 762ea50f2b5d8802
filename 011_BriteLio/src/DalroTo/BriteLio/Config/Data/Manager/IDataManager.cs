#region using

using System;

#endregion

namespace DalroTo.BriteLio.Config.Data.Manager
{
    /// <summary>
    ///     Interface for operating data. Bundles a data object in one class
    /// </summary>
    /// <typeparam name="TObj"> data type </typeparam>
    public interface IDataManager<TObj> where TObj : class
    {
        /// <summary>
        ///     Provides secure manipulation of the underlying data with action blocks.
        ///     When the action block fails, all changes are revoked.
        /// </summary>
        /// <typeparam name="TResult">return type </typeparam>
        /// <param name="actioncall">code block that performs the actions</param>
        /// <param name="uninitialized">
        ///     by default write permission is only acquired after does the data object is
        ///     initialized successfully. if true write permission is granted regardless of of initialization state,
        ///     e.g. at factory reset, when all data gets deleted
        /// </param>
        /// <returns> result of action block</returns>
        TResult Action<TResult>(Func<IDataManagerAction<TObj>, TResult> actioncall = null, bool uninitialized = false);

        /// <summary>
        /// This overload is for blocks without a result and returns the data object. Calling
        /// Action() with no arguments binds here, because TResult of the generic overload cannot be
        /// inferred. In both overloads uninitialized defaults to false, so write access waits for
        /// initialization.
        /// </summary>
        TObj Action(Action<IDataManagerAction<TObj>> actioncall = null, bool uninitialized = false);

        /// <summary>
        /// Reads the data without opening an action block.
        /// </summary>
        TObj GetData();
    }
}
