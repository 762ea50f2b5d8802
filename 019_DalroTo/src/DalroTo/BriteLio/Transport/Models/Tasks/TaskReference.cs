/*
 * Names a task by its required TaskId together with a timeout span for it.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DalroTo.BriteLio.Transport.Models.Tasks
{
    public class TaskReference
    {
        [Required]
        public string TaskId { get; set; }
        public TimeSpan TimeOut { get; set; }
    }

}
