namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// Which stories of an object's wall to read: everyone's stories to or from it, or only its own.
    /// </summary>
    public enum WallFilter
    {
        Everyone,
        ObjectOnly
    }
}
