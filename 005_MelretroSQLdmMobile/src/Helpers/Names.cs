/*
 * Mutable value pair of a name and an alias; a default instance leaves both fields null.
 */
namespace Melretro.SQLdm.Mobile.Helpers
{
    public struct Names
    {
        public string Name;
        public string Alias;
    }
}
