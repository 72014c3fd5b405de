using System;

namespace Melretro.Newsfeed.Shared.DataModel
{
    /// <summary>
    /// A Newsfeed user. Name is the user's e-mail address.
    /// </summary>
    [Serializable]
    public class User : DirectoryObject
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Title { get; set; }
        public string MobilePhone { get; set; }
        public string WorkPhone { get; set; }
        /// <summary>A disabled user may not log on.</summary>
        public bool IsDisabled { get; set; }
    }
}
