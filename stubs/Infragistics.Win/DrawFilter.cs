// Stand-in for Infragistics.Win's draw-filter contract: a filter names the drawing phases it
// handles and may take over each of them.
using System;
using System.Drawing;

namespace Infragistics.Win
{
    [Flags]
    public enum DrawPhase
    {
        None = 0,
        BeforeDrawElement = 1,
        BeforeDrawBackColor = 2,
        BeforeDrawBorders = 4,
        BeforeDrawForeground = 8,
        BeforeDrawFocus = 16,
        AfterDrawFocus = 32,
        AfterDrawElement = 64
    }

    /// <summary>What a draw filter is handed for the element being drawn.</summary>
    public struct UIElementDrawParams
    {
        public Graphics Graphics { get; set; }
        public Rectangle ElementRect { get; set; }
    }

    public interface IUIElementDrawFilter
    {
        /// <summary>Returns true when the filter has drawn the phase itself and default drawing is skipped.</summary>
        bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams);
        DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams);
    }
}
