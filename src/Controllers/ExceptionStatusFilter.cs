using System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.EntityFrameworkCore;
using PriraTor.Server.DocumentQueues.Services.Exceptions;

namespace PriraTor.Server.DocumentQueues.Controllers
{
    /// <summary>
    /// Answers the exceptions that the code raises with their status: not found 404, a refused
    /// argument 400, a conflict with the item's state or a unique index 409.
    /// </summary>
    public class ExceptionStatusFilter : IExceptionFilter
    {
        public void OnException(ExceptionContext context)
        {
            var status = context.Exception switch
            {
                ResourceNotFoundException => StatusCodes.Status404NotFound,
                ArgumentException => StatusCodes.Status400BadRequest,
                InvalidOperationException or DbUpdateException => StatusCodes.Status409Conflict,
                _ => 0
            };

            if (status == 0)
                return;

            context.Result = new ObjectResult(new ProblemDetails { Status = status, Detail = context.Exception.Message }) { StatusCode = status };
            context.ExceptionHandled = true;
        }
    }
}
