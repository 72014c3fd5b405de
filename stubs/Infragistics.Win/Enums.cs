// Stand-in for Infragistics.Win's appearance and style enumerations: the values the callers name.
namespace Infragistics.Win
{
    public enum DefaultableBoolean { Default, True, False }

    public enum GradientStyle { Default, None, Vertical, Horizontal }

    public enum UIElementBorderStyle { Default, None, Solid, HighlightFlat, Rounded1 }

    public enum UIElementButtonStyle { Default, Flat, WindowsVistaButton }

    public enum ButtonDisplayStyle { Always, Never, OnMouseEnter, WhenFocused }

    public enum Alpha { Default, Opaque, Transparent, UseAlphaLevel }
}

namespace Infragistics.Win.UltraWinMaskedEdit
{
    public enum MaskMode { Raw, IncludeLiterals, IncludePromptChars, IncludeBoth }
}
