/*
 * Action filter that runs before the action and clears model-state errors for every key with no
 * matching prefix in the request's value provider, so only submitted fields can fail validation.
 */
using System.Linq;
using System.Web;

namespace Melretro.SQLdm.Mobile.Helpers
{
    public class ValidateOnlyIncomingValuesAttribute : System.Web.Mvc.ActionFilterAttribute
    {
        public override void OnActionExecuting(System.Web.Mvc.ActionExecutingContext filterContext)
        {
            var modelState = filterContext.Controller.ViewData.ModelState;
            var valueProvider = filterContext.Controller.ValueProvider;

            modelState.Keys.Where(x => !valueProvider.ContainsPrefix(x))
                            .ToList()
                            .ForEach(k => modelState[k].Errors.Clear());
        }
    }
}
