/*
 * Queues expression-tree calls under string ids that can be listed and awaited with a timeout.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace BriteLio.Common.Tasks;

public interface ITaskManager
{
    string[] GetTasks();
    string Enqueue(Expression<Action> call);
    Task<bool> WaitFor(string id, TimeSpan time);
}
