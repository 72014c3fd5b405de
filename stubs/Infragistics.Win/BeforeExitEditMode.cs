// Stand-in for Infragistics.Win's BeforeExitEditMode event: raised when an editor is about to
// leave edit mode, before its value is validated.
using System.ComponentModel;

namespace Infragistics.Win
{
    public class BeforeExitEditModeEventArgs : CancelEventArgs
    {
    }

    public delegate void BeforeExitEditModeEventHandler(object sender, BeforeExitEditModeEventArgs e);
}
