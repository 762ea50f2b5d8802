using System.ComponentModel.DataAnnotations;
using System.Threading;
using BriteLio.Common.Tasks;
using BriteLio.Config.Data.Commands;
using BriteLio.Transport.Models.Tasks;
using Microsoft.AspNetCore.Mvc;

namespace BriteLio.Config.Controllers
{
    /// <summary>
    /// Base of the controllers at api/v1/{controller}/{action}. A posted model is checked with its
    /// validation attributes, nested ones included, before it reaches a manager; a refused value
    /// reaches the caller through ErrorReplyFilter. Long operations run as an ICommand on the task
    /// manager and answer with the TaskReference that Tasks/GetResult polls.
    /// </summary>
    public abstract class ApiControllerBase : Controller
    {
        protected static T Validated<T>(T model) where T : class
        {
            Validator.ValidateObject(model, new ValidationContext(model), true);
            return model;
        }

        protected static TaskReference Run(ITaskManager tasks, ICommand command) => new TaskReference
        {
            TaskId = tasks.Enqueue(() => command.Execute(CancellationToken.None)),
            TimeOut = command.TimeOut
        };
    }
}
