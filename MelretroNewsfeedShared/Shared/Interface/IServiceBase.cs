namespace Melretro.Newsfeed.Shared.Interface
{
    /// <summary>
    /// A service of the Newsfeed platform, reached through Melretro.Newsfeed.Core.Remoting.Broker.
    /// </summary>
    public interface IServiceBase
    {
    }
}
