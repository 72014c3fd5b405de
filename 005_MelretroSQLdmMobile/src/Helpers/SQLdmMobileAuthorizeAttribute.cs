using System.Text;
using System.Web;
using System.Web.Mvc;

namespace Melretro.SQLdm.Mobile.Helpers
{
    public class SQLdmMobileAuthorizeAttribute : AuthorizeAttribute
    {
        //NOTE: returns 530 HTTP code if the user is not authenticated
        public override void OnAuthorization(AuthorizationContext filterContext)
        {
            base.OnAuthorization(filterContext);
            // Only an unauthorized result on an AJAX request with a JSON content type is
            // rewritten. Every other case keeps the base result.
            if (filterContext.Result == null ||
                filterContext.Result.GetType() != typeof(HttpUnauthorizedResult) ||
                !filterContext.HttpContext.Request.IsAjaxRequest() ||
                (filterContext.HttpContext.Request.IsAjaxRequest() &&
                 !filterContext.HttpContext.Request.ContentType.StartsWith("application/json", System.StringComparison.OrdinalIgnoreCase)))
                return;
            // The referrer is the page that made the call, so after login the user returns to that
            // page rather than to the AJAX endpoint. Without a referrer no return URL is given.
            var url = "/Account/LogIn?returnUrl=" + HttpUtility.UrlEncode(filterContext.HttpContext.Request.UrlReferrer?.PathAndQuery);
	    filterContext.Result = new JsonResult { Data = new {  Url = url },
			ContentEncoding = Encoding.UTF8, ContentType = "application/json", JsonRequestBehavior = JsonRequestBehavior.DenyGet
        };
            // Uses 530 rather than 401, which forms authentication would turn into a login
            // redirect. TrySkipIisCustomErrors stops IIS replacing the JSON body with its error
            // page.
            filterContext.HttpContext.Response.StatusCode = 530;
            filterContext.HttpContext.Response.TrySkipIisCustomErrors = true;
        }
    }
}
