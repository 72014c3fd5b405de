/*
 * Post kind: Story is 0 and the default, Comment is 1.
 */
namespace Melretro.SQLdm.Mobile.Models
{
    public enum PostType
    {
        Story,
        Comment
    }
}
