/*
 * Starts polling as soon as it is constructed. An async loop awaits callback(data), waits interval
 * seconds after each null result, and stops once a non-null result arrives or timeoutSec has
 * elapsed since construction. The outcome is exposed as the _PollingTask task.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace DalroTo.BriteLio.Config.Data.Backend.ezeep
{
    public class PollingTask<Tin, TResult>
    {
        private TResult _result = default(TResult);
        public readonly Task<TResult> _PollingTask = default(Task<TResult>);

        public PollingTask(Func<Tin, Task<TResult>> callback, int timeoutSec, int intervalInSec, Tin data)
        {
            // Seconds are converted to milliseconds for comparison with the stopwatch; e.g.
            // timeoutSec 30 gives 30000.
            var timeout = (timeoutSec * 1000);
            var interval = (intervalInSec * 1000);
            Exception excepted = default(Exception);

            Stopwatch timer = Stopwatch.StartNew();

            // The async lambda is invoked at once, so the first callback call runs synchronously
            // inside the constructor until its first incomplete await.
            _PollingTask = new Func<Task<TResult>>(async () =>
            {
                do
                {
                    try
                    {
                        this._result = await callback(data);
                        if (this._result == null)
                            await Task.Delay(interval);
                    }
                    catch(Exception ex)
                    {
                        // An exception ends polling without faulting the task. The loop only
                        // continues after null results, so the task then completes with null.
                        excepted = ex;
                        break;
                    }

                } while (this._result == null && timer.ElapsedMilliseconds < timeout);

                return this._result;
            })();
        }        
    }
}
