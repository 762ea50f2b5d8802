/*
 * Identifies a task by a required id, plus a timeout span.
 */
namespace BriteLio.Transport.Models.Tasks
{
	using System;
	using System.ComponentModel.DataAnnotations;

	public class TaskReference
	{
		[Required]
		public string TaskId { get; set; }
		public TimeSpan TimeOut { get; set; }
	}
}
