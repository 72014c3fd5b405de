using System;

namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// A user of the Newsfeed platform, and whether the account may sign in.
    /// </summary>
    [Serializable]
    public class UserStatus
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public bool Enabled { get; set; }
    }
}
