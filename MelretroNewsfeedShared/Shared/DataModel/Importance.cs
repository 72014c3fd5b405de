namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// The importance of a post, as the severity of the alert it tells of.
    /// </summary>
    public enum Importance
    {
        None,
        OK,
        Informational,
        Warning,
        Critical
    }
}
