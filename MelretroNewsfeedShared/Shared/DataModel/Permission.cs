namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// A user's rights on an application's asset. None means no restriction.
    /// </summary>
    public enum Permission
    {
        None,
        Update,
        Disabled
    }
}
