using System;
using System.Security.Principal;

namespace Melretro.Newsfeed.Shared.Security
{
    /// <summary>
    /// A user the Newsfeed platform has authenticated, with the user's directory id.
    /// </summary>
    [Serializable]
    public class PulsePrincipal : IPrincipal
    {
        private readonly GenericIdentity identity;

        public PulsePrincipal(string name, int pulseUserId)
        {
            identity = new GenericIdentity(name, "Newsfeed");
            PulseUserId = pulseUserId;
        }

        public int PulseUserId { get; private set; }

        public IIdentity Identity
        {
            get { return identity; }
        }

        /// <summary>The platform gives its users no roles.</summary>
        public bool IsInRole(string role)
        {
            return false;
        }
    }
}
