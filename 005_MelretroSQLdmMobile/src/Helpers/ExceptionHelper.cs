using System;
using System.Threading;
using System.Web.Mvc;
using Elmah;

namespace Melretro.SQLdm.Mobile.Helpers
{
    public static class ExceptionHelper
    {
        /// <summary>
        /// Runs an action; an exception it lets through is reported to Elmah and answered with the
        /// shared Error view, which shows it.
        /// </summary>
        public static ActionResult HandleExceptions(Func<ActionResult> action)
        {
            try
            {
                return action();
            }
            catch (Exception ex) when (!(ex is ThreadAbortException))
            {
                ErrorSignal.FromCurrentContext().Raise(ex);
                var result = new ViewResult { ViewName = "Error" };
                result.ViewData["Error"] = ex;
                return result;
            }
        }
    }
}
