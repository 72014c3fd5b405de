/*
 * View kind: FeedView is 0 and the default, StoryView is 1.
 */
namespace Melretro.SQLdm.Mobile.Models
{
    public enum ViewType
    {
        FeedView,
        StoryView
    }
}
