/*
 * Defines the argument types the controller passes to its host's event handlers. Each one takes
 * all its values in the constructor and exposes them through properties with private setters, so
 * handlers can read them but not change them.
 */
using System;
using System.Windows.Forms;

namespace Melretro.Newsfeed.Plugins
{
    public class PulseViewEventArgs : EventArgs
    {
        public PulseViewEventArgs(PulseViewType viewType, Control view)
        {
            ViewType = viewType;
            View = view;
        }

        public PulseViewType ViewType { get; private set; }
        /// <summary>
        /// The host places this control; the controller has already set it to fill its container.
        /// </summary>
        public Control View { get; private set; }
    }

    public class PulseLogInEventArgs : EventArgs
    {
        public PulseLogInEventArgs(string emailAddress, bool isAutoLogIn)
        {
            EmailAddress = emailAddress;
            IsAutoLogIn = isAutoLogIn;
        }

        public string EmailAddress { get; private set; }
        /// <summary>
        /// True when the host logged in by itself, false when the user asked to.
        /// </summary>
        public bool IsAutoLogIn { get; private set; }
    }

    public class ApplicationActionEventArgs : EventArgs
    {
        public ApplicationActionEventArgs(int applicationId, int instanceId, string action, string argument)
        {
            ApplicationId = applicationId;
            InstanceId = instanceId;
            Action = action;
            Argument = argument;
        }

        /// <summary>The application and instance the action is about; 0 for none.</summary>
        public int ApplicationId { get; private set; }
        public int InstanceId { get; private set; }
        /// <summary>
        /// An action name such as "ShowHelp", and its parameter, such as the help topic to show.
        /// </summary>
        public string Action { get; private set; }
        public string Argument { get; private set; }
    }
}
