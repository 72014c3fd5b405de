/*
 * Three feed kinds valued 0 to 2, with Feed as the default.
 */
namespace Melretro.SQLdm.Mobile.Models
{
    public enum FeedType
    {
        Feed,
        Bookmark,
        Wall
    }
}
