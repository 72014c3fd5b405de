using System.Web.Mvc;

namespace Melretro.SQLdm.Mobile.Helpers
{
    public static class ToggleLinkExtension
    {
        /// <summary>
        /// A link that switches a state (like, follow, bookmark...): it offers the switch away from the
        /// current state; its answer goes into target and the page script (Scripts/sqldm.js) then turns
        /// the link into the way back.
        /// </summary>
        public static MvcHtmlString ToggleLink(this HtmlHelper html, bool isOn, string target, string onUrl, string onText, string offUrl, string offText, string cssClass = null)
        {
            var link = new TagBuilder("a");
            link.MergeAttribute("href", "#");
            if (cssClass != null)
                link.AddCssClass(cssClass);
            link.MergeAttribute("data-mode", "toggle");
            link.MergeAttribute("data-target", target);
            link.MergeAttribute("data-ajax", isOn ? offUrl : onUrl);
            link.MergeAttribute("data-alt-url", isOn ? onUrl : offUrl);
            link.MergeAttribute("data-alt-text", isOn ? onText : offText);
            link.SetInnerText(isOn ? offText : onText);
            return MvcHtmlString.Create(link.ToString());
        }
    }
}
