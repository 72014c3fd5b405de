namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// The platform's kind of an object named in a favourite or a following (parsed from its
    /// ObjectType text). An asset is an object of the application that monitors it, so it shares the
    /// application kind.
    /// </summary>
    public enum ObjectType
    {
        User = 1,
        Application = 2,
        Asset = Application
    }
}
