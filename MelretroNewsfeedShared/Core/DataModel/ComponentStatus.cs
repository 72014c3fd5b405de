namespace Melretro.Newsfeed.Core.DataModel
{
    /// <summary>
    /// Health of one Newsfeed platform component (repository, authentication provider,
    /// administrator info, notification server), as the Platform Manager shows it.
    /// </summary>
    public enum ComponentStatus
    {
        Unknown,
        Good,
        Warning,
        Critical
    }
}
