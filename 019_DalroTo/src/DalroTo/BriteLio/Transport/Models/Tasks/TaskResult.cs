/*
 * Reports a task's outcome by TaskId: completion and failure flags plus any error messages.
 */
namespace DalroTo.BriteLio.Transport.Models.Tasks
{
    public class TaskResult
    {
        public string TaskId { get; set; }
        public bool HasCompleted { get; set; }
        public bool HasFailed { get; set; }
        public string[] Errors { get; set; }
    }
}
