namespace Melretro.Newsfeed
{
    /// <summary>Names this assembly, for the hosts that publish its remoting contracts.</summary>
    public static class SharedAssembly { }
}
