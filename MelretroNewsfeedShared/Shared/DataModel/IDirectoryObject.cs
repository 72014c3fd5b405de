namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// An entry of the Newsfeed directory: a user, an application, an asset (a monitored server) or a tag.
    /// </summary>
    public interface IDirectoryObject
    {
        int Id { get; }
        /// <summary>The object's unique name: a user's e-mail address, a server's instance name.</summary>
        string Name { get; }
        /// <summary>The name shown to people.</summary>
        string Alias { get; }
        /// <summary>The profile name, unique in the directory.</summary>
        string ShortName { get; }
        int ImageId { get; }
    }
}
