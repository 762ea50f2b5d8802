using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using BriteLio.Transport.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace BriteLio.Config.Controllers
{
    /// <summary>
    /// Answers a failed request with a ResultDictionary, each field naming its error keys, which the
    /// module translates into its error text: a refused value (ValidationException) gives 400 under
    /// the member it names, anything else 500 under "Error".
    /// </summary>
    public class ErrorReplyFilter : IExceptionFilter
    {
        public void OnException(ExceptionContext context)
        {
            var errors = (context.Exception as AggregateException)?.Flatten().InnerExceptions.ToArray() ?? new[] { context.Exception };
            var refused = errors.All(e => e is ValidationException);
            var reply = new ResultDictionary();
            foreach (var error in errors)
            {
                var key = (error as ValidationException)?.ValidationResult.MemberNames.FirstOrDefault() ?? "Error";
                reply[key] = (reply.TryGetValue(key, out var keys) ? (string[])keys : Array.Empty<string>()).Append(error.Message).ToArray();
            }
            context.Result = new ObjectResult(reply) { StatusCode = refused ? 400 : 500 };
            context.ExceptionHandled = true;
        }
    }
}
