/*
 * Wraps a task's failure under a message that names the failing task.
 */
using System;
using System.Runtime.Serialization;

namespace BriteLio.Common.Tasks
{
    [Serializable]
    internal class TaskException : AggregateException
    {
        /// <summary>
        /// Takes over the inner exceptions of the given aggregate, not the aggregate itself.
        /// </summary>
        public TaskException(string message, AggregateException aggregateException) : base(message, aggregateException.InnerExceptions)
        {
        }

        protected TaskException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
