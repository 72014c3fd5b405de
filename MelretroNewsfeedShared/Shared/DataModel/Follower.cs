using System;

namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// A user who follows an object.
    /// </summary>
    [Serializable]
    public class Follower
    {
        public int UserId { get; set; }
    }
}
