namespace Melretro.Newsfeed.Plugins.UI.Controls
{
    /// <summary>
    /// How a GradientPanel fills its background.
    /// </summary>
    internal enum GradientPanelFillStyle
    {
        Solid,
        Gradient
    }
}
