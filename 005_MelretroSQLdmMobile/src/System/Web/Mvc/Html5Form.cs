using System.Web.Mvc.Html;

namespace System.Web.Mvc
{
    /// <summary>
    /// A form posting back to the current URL that leaves validation to the server's model state
    /// (novalidate), so the page's own error messages show. Disposing it closes the form.
    /// </summary>
    public class Html5Form : MvcForm
    {
        public Html5Form(HtmlHelper instance)
            : base(instance.ViewContext)
        {
            var form = new TagBuilder("form");
            form.MergeAttribute("action", instance.ViewContext.HttpContext.Request.RawUrl);
            form.MergeAttribute("method", "post");
            form.MergeAttribute("novalidate", "novalidate");
            instance.ViewContext.Writer.Write(form.ToString(TagRenderMode.StartTag));
        }
    }
}
