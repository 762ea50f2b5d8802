/*
 * Base for commands that each change one kind of managed data: a subclass fills in Change, and
 * Execute hands it to the manager's Action. Each command holds its manager, input, timeout and
 * uninitialized flag from construction.
 */
using System;
using System.Threading;
using DalroTo.BriteLio.Config.Data.Manager;

namespace DalroTo.BriteLio.Config.Data.Commands
{
    public abstract class ManagerCommandBase<TData, TInput> : ICommand where TData : class
    {
        protected abstract void Change(IDataManagerAction<TData> action);

        public TimeSpan TimeOut { get; set; }

        private bool Uninitialized { get; }

        protected IDataManager<TData> Manager { get; }

        protected TInput Input { get; }

        protected ManagerCommandBase(IDataManager<TData> manager, TInput input, bool uninitialized, TimeSpan timeout)
        {
            Manager = manager;
            Input = input;
            Uninitialized = uninitialized;
            TimeOut = timeout;
        }

        public virtual void Execute(CancellationToken ct)
        {
            // Cancellation is checked only here, before the manager is touched.
            ct.ThrowIfCancellationRequested();
            Manager.Action(Change, false);
        }
    }
}
