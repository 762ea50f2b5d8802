/*
 * Runs actions and functions on the .NET thread pool. Each Run overload adapts its delegate into a
 * TaskRun that takes a state object, and Queue hands that TaskRun's Execute to
 * ThreadPool.QueueUserWorkItem. Queue then returns the TaskRun as the caller's handle for waiting.
 * Void actions return null, so a single TaskRun<object> type serves them.
 */
using System;
using System.Threading;

namespace DalroTo.Common.Tasks {
    public class ThreadPoolTaskRunner : ITaskRunner {
        /// <summary>
        /// Shared instance; the protected constructor leaves subclasses as the only other way to
        /// create one.
        /// </summary>
        public static readonly ITaskRunner Default = new ThreadPoolTaskRunner();

        protected ThreadPoolTaskRunner() { }

        public IAsyncResult Run(Action action) {
            return Queue(new TaskRun<object>(o => {
                action();

                return null;
            }), null);
        }

        public IAsyncResult Run(WaitCallback action, object state) {
            return Queue(new TaskRun<object>(o => {
                action(o);

                return null;
            }), state);
        }

        public IAsyncResult<T> Run<T>(Func<T> function) {
            return Queue(new TaskRun<T>(o => function()), null);
        }

        public IAsyncResult<T> Run<T>(Func<object, T> function, object state) {
            return Queue(new TaskRun<T>(function), state);
        }

        /// <summary>
        /// Subclasses may schedule elsewhere, but the TaskRun's Execute must still run, or waiters
        /// never wake.
        /// </summary>
        protected virtual IAsyncResult<T> Queue<T>(TaskRun<T> run, object state) {
            ThreadPool.QueueUserWorkItem(run.Execute, state);

            return run;
        }
    }
}
