/*
 * Handles Ajax actions that add or remove favorites and follow or unfollow an object. Adding a
 * favorite is skipped when id equals the current user's id. The follow actions return HTML built
 * from the UIProcess result and the object's alias.
 */
using System.Web.Mvc;
using Melretro.SQLdm.Mobile.Helpers;
using Melretro.SQLdm.Mobile.Models;

namespace Melretro.SQLdm.Mobile.Controllers
{
    [OutputCache(Duration = 0, NoStore = true, VaryByParam = "*")]
    public class ItemController : SecureControllerBase
    {
        // Ajax
        public EmptyResult AddFavoriteAjax(int id)
        {
            if (SessionHandler.CurrentUserId != id)
            {
                UIProcess.AddFavorite(id);
            }

            return new EmptyResult();
        }

        public EmptyResult DeleteFavoriteAjax(int id)
        {
            UIProcess.DeleteFavorite(id);

            return new EmptyResult();
        }

        public MvcHtmlString FollowAjax(int id)
        {
            return new MvcHtmlString(Utility.ParseToFollowHTML(UIProcess.AddFollowing(id), UIProcess.GetObjectName(id).Alias));
        }

        public MvcHtmlString UnfollowAjax(int id)
        {
            return new MvcHtmlString(Utility.ParseToFollowHTML(UIProcess.DeleteFollowing(id), UIProcess.GetObjectName(id).Alias));
        }
    }
}
