/*
 * Adds ELMAH reporting to MVC's error handling. After the base attribute has run, an exception it
 * marked handled is raised as an ELMAH error signal. If no signal can be raised (no current
 * HttpContext or no signal), it is logged directly unless the elmah/errorFilter configuration
 * excludes it.
 */
using System;
using System.Web;
using System.Web.Mvc;
using Elmah;

namespace Melretro.SQLdm.Mobile.Helpers
{
    public class HandleErrorAttribute : System.Web.Mvc.HandleErrorAttribute
    {
        public override void OnException(ExceptionContext context)
        {
            base.OnException(context);

            var exception = context.Exception;
            // Unhandled exceptions are left for the rest of the pipeline. A raised signal ends the
            // work here, so an exception is never both signalled and logged by this method.
            if (!context.ExceptionHandled || (RaiseErrorSignal(exception) || IsFiltered(context)))
            {
                return;
            }
            LogException(exception);
        }

        private static bool RaiseErrorSignal(Exception e)
        {
            var context = HttpContext.Current;

            if (context == null) return false;

            var signal = ErrorSignal.FromContext(context);
            if (signal == null) return false;

            signal.Raise(e, context);
            return true;
        }

        private static bool IsFiltered(ExceptionContext context)
        {
            var config = context.HttpContext.GetSection("elmah/errorFilter") as ErrorFilterConfiguration;
            // Without an elmah/errorFilter section nothing is filtered.
            if (config == null) return false;

            var testContext = new ErrorFilterModule.AssertionHelperContext(context.Exception, HttpContext.Current);

            return config.Assertion.Test(testContext);
        }

        private static void LogException(Exception e)
        {
            var context = HttpContext.Current;

            ErrorLog.GetDefault(context).Log(new Error(e, context));
        }
    }
}
