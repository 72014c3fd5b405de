using System.Windows.Automation.Peers;

namespace Infragistics.Controls.Timelines.AutomationPeers
{
    /// <summary>
    /// Exposes a <see cref="NumericTimeAxis"/> to UI automation.
    /// </summary>
    public class NumericTimeAxisAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the NumericTimeAxisAutomationPeer class.
        /// </summary>
        public NumericTimeAxisAutomationPeer(NumericTimeAxis owner)
            : base(owner)
        {
        }
    }
}
