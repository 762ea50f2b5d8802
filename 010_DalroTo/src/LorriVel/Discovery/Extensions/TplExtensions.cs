/*
 * Lets an awaiting caller stop waiting on a task when a token fires, without stopping the task
 * itself.
 */
using System.Threading;
using System.Threading.Tasks;

namespace DalroTo.LorriVel.Discovery.Extensions
{
    public static class TplExtensions
    {
        public static async Task RunWithCancellation(this Task task, CancellationToken ct)
        {
            await Task.Run(async () =>
            {
                task.Wait(ct);
                await task;
            }, ct);
        }

        public static async Task<T> RunWithCancellation<T>(this Task<T> task, CancellationToken ct)
        {
            return await Task.Run(async () =>
            {
                // Wait blocks a pool thread. A faulted inner task throws AggregateException here,
                // so the await is reached only on success.
                task.Wait(ct);
                return await task;
            }, ct);
        }
    }
}
