using System.Linq;
using System.Web.Mvc;
using System.Web.Routing;
using Melretro.SQLdm.Mobile.Helpers;
using Melretro.SQLdm.Mobile.Models;

namespace Melretro.SQLdm.Mobile.Controllers
{
    /// <summary>
    /// Base of every controller: keeps the session's breadcrumb trail, whose entries give each page its
    /// back link.
    /// </summary>
    public abstract class ControllerBase : Controller
    {
        /// <summary>
        /// Puts the page on the trail and returns its back link: the entry below it. Coming back to a
        /// page already on the trail drops everything above it, so going back never loops.
        /// </summary>
        protected NavigationItem SetupBreadCrumb(NavigationItem item)
        {
            var crumbs = SessionHandler.BreadCrumbs;
            var index = crumbs.ToList().FindIndex(c => c.Caption == item.Caption);
            for (var i = 0; i <= index; i++)
                crumbs.Pop();
            var back = crumbs.Count > 0 ? crumbs.Peek() : null;
            crumbs.Push(item);
            return back;
        }

        protected NavigationItem SetupBreadCrumb(string caption)
        {
            return SetupBreadCrumb(new NavigationItem { Caption = caption, Url = HttpContext.Request.Url.ToString(), Values = Url.RequestContext.RouteData.Values });
        }

        /// <summary>
        /// After an ajax call changed the page's state, points the page's entry on the trail at the page
        /// action with the request's current route values laid over the entry's own (an ajax call names
        /// only what it changed), so going back returns to that state.
        /// </summary>
        protected void UpdateBreadCrumb(string action, string controller = null, string actionName = null)
        {
            var crumbs = SessionHandler.BreadCrumbs;
            if (crumbs.Count == 0)
                return;
            var top = crumbs.Peek();
            var values = new RouteValueDictionary(top.Values ?? new RouteValueDictionary());
            foreach (var value in Url.RequestContext.RouteData.Values)
                values[value.Key] = value.Value;
            values["action"] = actionName ?? action;
            values["controller"] = controller ?? values["controller"];
            top.Url = Url.RouteUrl(values);
            top.Values = values;
        }
    }
}
