/*
 * Feed views numbered from 1, so default(FeedView), which is 0, names no member.
 */
namespace Melretro.SQLdm.Mobile.Models
{
    public enum FeedView
    {
        All = 1,
        People = 2,
        Application = 3,
        Asset = 4,
        TopNews = 5
    }
}
