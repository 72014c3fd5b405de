/*
 * Renders one newsfeed story with its comments and handles the AJAX actions on it: loading more
 * comments, posting, following, liking, bookmarking and deleting. Story and StoryAjax build a
 * StoryModel through GetStory, which converts the story and its comments into PostModel items.
 * When StoryAjax gets a lastId it loads comments through GetStoryComments instead. The follow and
 * like actions return HTML fragments that Utility builds from the UIProcess result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

using Melretro.Newsfeed.Shared;
using Melretro.SQLdm.Mobile.Helpers;
using Melretro.SQLdm.Mobile.Models;
using Melretro.Newsfeed.Shared.DataModel;
using Utility = Melretro.SQLdm.Mobile.Helpers.Utility;
using ViewType = Melretro.SQLdm.Mobile.Models.ViewType;

namespace Melretro.SQLdm.Mobile.Controllers
{
    [OutputCache(NoStore = true, Duration = 0, VaryByParam = "*")]
    public class StoryController : SecureControllerBase
    {
        /// <summary>
        /// The caption labels the story breadcrumb and is also used to recognise a story entry that
        /// is already on top of the stack.
        /// </summary>
        private const string CAPTION = "Story";
        
        //
        // GET: /Story/
        public ActionResult Story(int id, StoryFilter filter)
        {
            // If the top breadcrumb is already a story, it is popped first, so going from one
            // story to another replaces that entry instead of stacking a new one.
            NavigationItem nav = SessionHandler.BreadCrumbs.Peek();

            if (nav != null && nav.Caption == CAPTION)
            {
                SessionHandler.BreadCrumbs.Pop();
            }

            nav = SetupBreadCrumb(new NavigationItem() {Caption = CAPTION, Url = HttpContext.Request.Url.ToString(), Values = Url.RequestContext.RouteData.Values });
            StoryModel model = GetStory(id, filter);
            model.BackNavigationItem = nav;
            return View(model);
        }

        public PartialViewResult StoryAjax(int id, StoryFilter filter, int? lastId = null)
        {
            UpdateBreadCrumb(CAPTION, CAPTION);

            // Without lastId the whole story and its first comments are rendered. With lastId,
            // comments are fetched from that id, and the story is loaded only to give
            // ConvertComment its context.
            return lastId.HasValue ? PartialView("_StoryComments", GetStoryComments(lastId, filter, UIProcess.GetStory(id))) : PartialView("_StoryComments", GetStory(id, filter));
        }

        [ValidateInput(false)]
        public PartialViewResult CommentAjax(int id, string comment)
        {
            StoryComment storyComment = null;

            try
            {

                // Request validation is off for this action, so the raw comment arrives here and
                // is passed through Utility.Sanitize before it is stored.
                storyComment = UIProcess.AddComment(id, Utility.Sanitize(comment));
            }
            catch (UIProcessException ex)
            {
                // If the story has been deleted, the action returns null and nothing is rendered;
                // any other UIProcessException is rethrown with its stack trace kept.
                if (ex.ExceptionType == UIProcessExceptionType.StoryHasBeenDeleted)
                {
                    return null;
                }
                else
                {
                    throw;
                }
                
            }

            // The model holds only the new comment, converted without story context, so the
            // partial renders just that one item.
            var storyModel = new StoryModel()
                                 {
                                     Comments =
                                         new List<PostModel>() { ConvertComment(storyComment, null) }
                                 };

            return PartialView("_StoryComments", storyModel);
        }

        public MvcHtmlString FollowAjax(int id)
        {
            // The UIProcess result is turned into follow-button HTML, with "this" passed as the
            // second argument.
            return new MvcHtmlString(Utility.ParseToFollowHTML(UIProcess.FollowStory(id), "this"));
        }

        public MvcHtmlString UnfollowAjax(int id)
        {
            return new MvcHtmlString(Utility.ParseToFollowHTML(UIProcess.UnfollowStory(id), "this"));
        }

        public MvcHtmlString LikeAjax(int id)
        {
            return new MvcHtmlString(Utility.ParseToLikeHTML(UIProcess.LikeComment(id)));
        }

        public MvcHtmlString UnlikeAjax(int id)
        {
            return new MvcHtmlString(Utility.ParseToLikeHTML(UIProcess.ResetLikeComment(id)));
        }

        public EmptyResult BookmarkAjax(int id)
        {
            UIProcess.AddBookmark(id);
            return new EmptyResult();
        }

        public EmptyResult RemoveBookmarkAjax(int id)
        {
            UIProcess.DeleteBookmark(id);
            return new EmptyResult();
        }

        public ActionResult Delete(int id, PostType type)
        {
            // This action only shows the confirmation view; DeleteAjax removes the comment.
            var model = new StoryDeleteModel() { CommentId = id, PostType = type };
            
            return View(model);
        }

        public EmptyResult DeleteAjax(int id)
        {
            UIProcess.DeleteComment(id);
            return new EmptyResult();
        }

        #region Helper Methods
        private StoryModel GetStory(int id, StoryFilter filter)
        {
            var moreFeed = false;
            // moreFeed is set by UIProcess and tells the view whether more comments can be loaded.
            var story = UIProcess.GetStory(id, filter, out moreFeed);

            //map story comments to post model
            var comments = new List<PostModel>();

            // A null story gives an empty Stories list, no comments and IsBookmarked false, so the
            // view renders with no story.
            if (story != null)
            {
                if (story.Comments != null)
                {
                    comments =
                        story.Comments.Select(
                            c => ConvertComment(c, story)).ToList();
                }
            }

            return new StoryModel()
            {
                Id = id,
                Stories = story == null ? new List<PostModel>() : new List<PostModel>() { ConvertStory(story, ViewType.StoryView) },
                Comments = comments,
                StoryFilter = filter,
                IsBookmarked = story != null ? story.IsBookmarked : false,
                MoreFeed = moreFeed
            };
        }

        private StoryModel GetStoryComments(int? lastCommentId, StoryFilter filter, Story story)
        {
            var moreFeed = false;
            // The returned model holds only comments, the filter and the paging flag; Id, Stories
            // and IsBookmarked keep their defaults.
            var storyComments = UIProcess.GetStoryComments(lastCommentId, filter, out moreFeed);

            //map story comments to post model
            var comments =
                storyComments.Select(
                    c => ConvertComment(c, story)).ToList();

            return new StoryModel()
                       {
                           Comments = comments,
                           StoryFilter = filter,
                           MoreFeed = moreFeed
                       };
        }
        #endregion
        
    }
}
