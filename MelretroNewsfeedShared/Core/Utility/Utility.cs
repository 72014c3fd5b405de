namespace Melretro.Newsfeed.Core.Utility
{
    /// <summary>
    /// The platform's utility class, which SQLdm Mobile names by an alias in UIProcess. The helpers
    /// SQLdm Mobile calls through that name are its own (Melretro.SQLdm.Mobile.Helpers.Utility), so this
    /// class holds none.
    /// </summary>
    public static class Utility
    {
    }
}
