/*
 * Task outcome: id, completion and failure flags, and error messages.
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
