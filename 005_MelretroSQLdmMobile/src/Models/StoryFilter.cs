/*
 * Story filter in which All, valued 3, equals Comments | Updates numerically, although the enum
 * has no [Flags].
 */
namespace Melretro.SQLdm.Mobile.Models
{
    public enum StoryFilter
    {
        Comments = 1,
        Updates = 2,
        All = 3
    }
}
