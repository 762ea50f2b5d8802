/*
 * Reports a task's id, its completion and failure flags, and its error texts.
 */
namespace BriteLio.Transport.Models.Tasks
{
	public class TaskResult
	{
		public string TaskId { get; set; }
		public bool HasCompleted { get; set; }
		public bool HasFailed { get; set; }
		public string[] Errors { get; set; }
	}
}
