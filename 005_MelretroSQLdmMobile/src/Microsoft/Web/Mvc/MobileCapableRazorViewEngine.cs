using System;
using System.Web;
using System.Web.Mvc;

namespace Microsoft.Web.Mvc
{
    /// <summary>
    /// A Razor engine that, when its condition holds for the request, looks for the variant of a view
    /// named with its modifier (e.g. "Index.Large.cshtml"); otherwise, or when no such variant exists,
    /// it finds nothing and the next engine resolves the plain view.
    /// </summary>
    public class MobileCapableRazorViewEngine : RazorViewEngine
    {
        public MobileCapableRazorViewEngine(string viewModifier)
        {
            ViewModifier = viewModifier;
            ContextCondition = context => true;
        }

        public string ViewModifier { get; set; }

        public Func<HttpContextBase, bool> ContextCondition { get; set; }

        public override ViewEngineResult FindView(ControllerContext controllerContext, string viewName, string masterName, bool useCache)
        {
            return ContextCondition(controllerContext.HttpContext)
                ? base.FindView(controllerContext, viewName + "." + ViewModifier, masterName, useCache)
                : new ViewEngineResult(new string[0]);
        }

        public override ViewEngineResult FindPartialView(ControllerContext controllerContext, string partialViewName, bool useCache)
        {
            return ContextCondition(controllerContext.HttpContext)
                ? base.FindPartialView(controllerContext, partialViewName + "." + ViewModifier, useCache)
                : new ViewEngineResult(new string[0]);
        }
    }
}
