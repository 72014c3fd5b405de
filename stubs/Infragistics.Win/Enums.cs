// Stand-in for Infragistics.Win's appearance and style enumerations: the values the callers name.
namespace Infragistics.Win
{
    public enum DefaultableBoolean { Default, True, False }

    public enum GradientStyle { Default, Vertical }

    public enum UIElementBorderStyle { Default, None, HighlightFlat, Rounded1 }

    public enum UIElementButtonStyle { Default, WindowsVistaButton }

    public enum ButtonDisplayStyle { OnMouseEnter, WhenFocused }

    public enum Alpha { Default, UseAlphaLevel }
}

namespace Infragistics.Win.UltraWinMaskedEdit
{
    public enum MaskMode { Raw }
}
