/*
 * Directory screen mode: Browse is 0 and the default, AddFavorite is 1.
 */
namespace Melretro.SQLdm.Mobile.Models
{
    public enum DirectoryMode
    {
        Browse,
        AddFavorite
    }
}
