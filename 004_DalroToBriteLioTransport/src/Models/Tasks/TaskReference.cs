/*
 * Identifies a task to wait for by a required id, with a timeout.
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
