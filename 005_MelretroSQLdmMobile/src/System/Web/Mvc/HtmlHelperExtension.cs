/*
 * Adds an Html5Form extension to HtmlHelper that wraps the helper in a new Html5Form.
 */
using System.Web.Mvc;
using System.Web.Mvc.Html;

namespace System.Web.Mvc
{
    public static class HtmlHelperExtension
    {
        public static Html5Form Html5Form(this HtmlHelper instance)
        {
            return new Html5Form(instance);
        }
    }
}
