using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace BriteLio.Transport.Models.Tasks
{
    /// <summary>Task Referenz</summary>
    public class TaskReference
    {
        /// <summary>Eindeutige Task Id</summary>
        [Required]
        public string TaskId { get; set; }

        /// <summary>Timeout für den Task</summary>
        public TimeSpan TimeOut { get; set; }
    }

    /// <summary>Ergebnisse der task Ausführung</summary>
    public class TaskResult
    {
        /// <summary>Eindeutige Task Id</summary>
        public string TaskId { get; set; }

        /// <summary>Task erfolgreich beendet</summary>
        public bool HasCompleted { get; set; }

        /// <summary>Task hat mit Fehler geendet</summary>
        public bool HasFailed { get; set; }

        /// <summary>Details zum Fehler</summary>
        public string[] Errors { get; set; }
    }
}
