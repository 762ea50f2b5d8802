/*
 * Starts actions as background tasks, hands back a random id for each, and lets callers wait on an
 * id with a timeout. Running and faulted tasks sit in the weak Cache, and faulted ones are also
 * held in _faulted until a wait has seen them. A task that succeeded or was cancelled is
 * forgotten, so waiting on its id reports true. Disposing cancels the shared token.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace BriteLio.Common.Tasks
{
    /// <summary>
    /// Runs actions in the background under string ids. Disposing it cancels tasks that have not
    /// started yet.
    /// </summary>
    public class SimpleTaskManager : ITaskManager, System.IDisposable
    {
        private readonly CancellationTokenSource _cts;
        private int _dispose;

        public SimpleTaskManager()
        {
            _cts = new CancellationTokenSource();
        }

        /// <summary>
        /// Only unfinished or faulted tasks pass the filter; a task already done when stored is not
        /// kept, and a stored task that succeeds later is hidden on lookup.
        /// </summary>
        public IDictionary<string, Task> Cache { get; } = new WeakDictionary<string, Task>(t => t != null && (!t.IsCompleted || t.IsFaulted));

        /// <summary>
        /// Holds a faulted task until WaitFor reports it, since the weak Cache alone would let a
        /// collection lose its error.
        /// </summary>
        private readonly ConcurrentDictionary<string, Task> _faulted = new ConcurrentDictionary<string, Task>();

        /// <summary>
        /// Keys come from the raw dictionary, so ids of finished or collected tasks stay listed
        /// until a failed lookup triggers a scrub.
        /// </summary>
        public string[] GetTasks()
        {
            return Cache.Keys.ToArray();
        }

        public string Enqueue(Expression<Action> call)
        {
            var task = Task.Factory.StartNew(call.Compile(), _cts.Token);
            var id = System.Guid.NewGuid().ToString("N");
            Cache[id] = task;
            task.ContinueWith(t => _faulted[id] = t, TaskContinuationOptions.OnlyOnFaulted);
            return id;
        }

        public Task<bool> WaitFor(string id, System.TimeSpan time)
        {
            Task task;
            // An unknown id means the task finished cleanly (and may have been collected) or was
            // removed, so it reports completed.
            if (Cache.TryGetValue(id, out task) || _faulted.TryGetValue(id, out task))
            {
                // The wait runs on another task, so errors reach the caller only when it awaits
                // the result, as a TaskException naming the id.
                return Task.Factory.StartNew(() =>
                {
                    var completed = false;
                    try
                    {
                        // Returns false on timeout, which leaves the id cached for a later wait.
                        completed = task.Wait(time);
                        if (task.IsFaulted) throw new TaskException(string.Format("Task ID {0} failed", id), task.Exception);
                    }
                    catch (TaskException)
                    {
                        completed = task.IsCompleted;
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // Wait throws AggregateException for a faulted task, which lands here;
                        // completed is still set so the finally block drops the id.
                        completed = task.IsCompleted;
                        throw new TaskException(string.Format("Task ID {0} failed", id), task.Exception ?? ex as AggregateException ?? new AggregateException(ex));
                    }
                    finally
                    {
                        if (completed)
                        {
                            Cache.Remove(id);
                            _faulted.TryRemove(id, out _);
                        }
                    }

                    return completed;
                });
            }

            var ts = new TaskCompletionSource<bool>();
            ts.SetResult(true);
            return ts.Task;
        }

        private void Quit()
        {
            _cts.Cancel();
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the first call goes on; the finalizer path records disposal without cancelling.
            if (1 != Interlocked.Increment(ref _dispose)) return;

            if (disposing)
            {
                Quit();
            }
        }

        ~SimpleTaskManager()
        {
            Dispose(false);
        }

        void System.IDisposable.Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
