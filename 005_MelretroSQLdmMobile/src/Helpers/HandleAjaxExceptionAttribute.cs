using System;
using System.Web;
using System.Web.Mvc;
using System.Text;
using Elmah;

namespace Melretro.SQLdm.Mobile.Helpers
{
    /// <summary>
    /// When an error occurs in any ajax calls, this will handle them and return
    /// an ajax error object.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class HandleAjaxExceptionAttribute : ActionFilterAttribute, IExceptionFilter
    {
        /// <summary>
        /// Handles the ajax exception if the call is an ajax request.
        /// </summary>
        /// <param name="filterContext">The filter context.</param>
        public void OnException(ExceptionContext filterContext)
        {
            // Non-ajax requests, and exceptions another filter has already handled, are left to
            // the normal error pipeline.
            if (System.Web.Mvc.AjaxRequestExtensions.IsAjaxRequest(filterContext.HttpContext.Request) && !filterContext.ExceptionHandled)
            {
                // The error is logged before the response is replaced, so it is recorded even
                // though the client only gets the summary.
                LogException(filterContext.Exception);
                filterContext.Result = AjaxError(filterContext);
                // Marking the exception handled stops MVC from rethrowing it after this filter.
                filterContext.ExceptionHandled = true;
            }
        }

        protected static JsonResult AjaxError(ExceptionContext filterContext)
        {
            // Only the Title and Message from Utility.Interpret reach the client, not the
            // exception itself.
            var message = Utility.Interpret(filterContext.Exception);

            // Status 500 makes the client's ajax error path fire. TrySkipIisCustomErrors stops IIS
            // from replacing the JSON body with its own error page.
            filterContext.HttpContext.Response.StatusCode = 500;
            filterContext.HttpContext.Response.TrySkipIisCustomErrors = true;

            // AllowGet is required because JsonResult refuses to serve GET requests by default,
            // and a failed ajax GET would otherwise get no JSON.
            return new JsonResult
            {
                Data = new {
                                Title = message.Title,
                                Message = message.Message
                },
                ContentEncoding = Encoding.UTF8,
                ContentType = "application/json",
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }

        private static void LogException(Exception e)
        {
            // ELMAH resolves the log configured for the application from the current request
            // context.
            var context = HttpContext.Current;
            var log = ErrorLog.GetDefault(context);
            log.Log(new Error(e, context));
        }

    }
}
