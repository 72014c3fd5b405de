using Melretro.Newsfeed.Shared.DataModel;

namespace Melretro.Newsfeed.Plugins.Objects.Directory
{
    /// <summary>
    /// Looks up entries of the Newsfeed directory for the views.
    /// </summary>
    internal class PulseDirectory
    {
        private readonly PulseModel _model;

        public PulseDirectory(PulseModel model)
        {
            _model = model;
        }

        /// <summary>The user with the id, or null when no user has it.</summary>
        public PulseUser GetUser(int userId)
        {
            var user = _model.GetPulseService().GetDirectoryObject(userId, false) as User;
            return user == null ? null : new PulseUser(user);
        }
    }
}
