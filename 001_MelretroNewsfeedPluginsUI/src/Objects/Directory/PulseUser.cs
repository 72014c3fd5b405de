/*
 * Copies the fields the plug-in views show from a platform User into an object whose properties
 * are set only here. PulseDirectory.GetUser builds a new one on each lookup.
 */
using Melretro.Newsfeed.Shared.DataModel;

namespace Melretro.Newsfeed.Plugins.Objects.Directory
{
    /// <summary>
    /// A Newsfeed user as the plug-in views show it. Name is the user's e-mail address.
    /// </summary>
    internal class PulseUser
    {
        public PulseUser(User user)
        {
            Name = user.Name;
            // A non-empty alias wins. Otherwise first and last name are joined and trimmed: "Ann"
            // with a null last name gives "Ann", and both empty gives "".
            DisplayName = string.IsNullOrEmpty(user.Alias) ? (user.FirstName + " " + user.LastName).Trim() : user.Alias;
            ProfileName = user.ShortName;
            Title = user.Title;
            WorkPhone = user.WorkPhone;
            MobilePhone = user.MobilePhone;
        }

        public string Name { get; private set; }
        public string DisplayName { get; private set; }
        public string ProfileName { get; private set; }
        public string Title { get; private set; }
        public string WorkPhone { get; private set; }
        public string MobilePhone { get; private set; }
    }
}
