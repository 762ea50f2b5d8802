/*
 * Base for commands that edit one data manager's record. Execute checks the token and then passes
 * the subclass's Change to the manager's Action, so each subclass only describes how the record is
 * modified.
 */
using System;
using System.Threading;
using BriteLio.Config.Data.Manager.Interfaces;

namespace BriteLio.Config.Data.Commands
{
    public abstract class ManagerCommandBase<TData, TInput> : ICommand
        where TData: class
    {
        protected IDataManager<TData> Manager { get; }
        protected TInput Input { get; }
        private bool Uninitialized { get; }
        public TimeSpan TimeOut { get; set; }
        protected ManagerCommandBase(IDataManager<TData> manager, TInput input, bool uninitialized, TimeSpan timeout)
        {
            this.Manager = manager;
            Input = input;
            Uninitialized = uninitialized;
            TimeOut = timeout;
        }

        public virtual void Execute(CancellationToken ct)
        {
            // Cancellation is checked once, before the manager is touched. No token is passed on
            // to Action, so a cancel that arrives later does not stop Change.
            ct.ThrowIfCancellationRequested();
            Manager.Action(Change, false);
        }

        protected abstract void Change(IDataManagerAction<TData> action);
    }
}
