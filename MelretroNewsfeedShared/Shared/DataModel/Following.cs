using System;

namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// An object a user follows.
    /// </summary>
    [Serializable]
    public class Following : Favorite
    {
    }
}
