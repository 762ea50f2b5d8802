using System;
using System.Linq;
using System.Threading.Tasks;
using BriteLio.Common.Tasks;
using BriteLio.Transport.Models.Tasks;
using Microsoft.AspNetCore.Mvc;

namespace BriteLio.Config.Controllers
{
    public class TasksController : ApiControllerBase
    {
        private readonly ITaskManager _tasks;

        public TasksController(ITaskManager tasks) => _tasks = tasks;

        /// <summary>
        /// Waits up to TimeOut for the task. A failed task is reported once, as completed and failed,
        /// with the messages (error keys) of its exceptions.
        /// </summary>
        [HttpGet]
        public async Task<TaskResult> GetResult(string taskId, TimeSpan timeOut)
        {
            try
            {
                return new TaskResult { TaskId = taskId, HasCompleted = await _tasks.WaitFor(taskId, timeOut) };
            }
            catch (AggregateException e)
            {
                var errors = e.Flatten().InnerExceptions.Select(x => x.Message).ToArray();
                return new TaskResult { TaskId = taskId, HasCompleted = true, HasFailed = true, Errors = errors };
            }
        }
    }
}
