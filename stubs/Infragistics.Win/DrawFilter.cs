// Stand-in for Infragistics.Win's draw-filter contract: a filter names the drawing phases it
// handles and may take over each of them. A "before" phase taken over skips that drawing; an "after"
// phase comes once it is done, so taking it over skips nothing.
using System;

namespace Infragistics.Win
{
    [Flags]
    public enum DrawPhase
    {
        BeforeDrawFocus = 16,
        AfterDrawFocus = 32
    }

    /// <summary>What a draw filter is handed for the element being drawn.</summary>
    public struct UIElementDrawParams
    {
    }

    public interface IUIElementDrawFilter
    {
        /// <summary>Returns true when the filter has drawn the phase itself and default drawing is skipped.</summary>
        bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams);
        DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams);
    }
}
