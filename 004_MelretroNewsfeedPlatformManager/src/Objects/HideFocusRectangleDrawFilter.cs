namespace Melretro.Newsfeed.PlatformManager.Objects
{
    using Infragistics.Win;

    /// <summary>
    /// Draw filter that suppresses the focus rectangle.
    /// </summary>
    #region HideFocusRectangleDrawFilter
    internal sealed class HideFocusRectangleDrawFilter : IUIElementDrawFilter
    {
        #region Data Members
        private readonly IUIElementDrawFilter _previousFilter;
        #endregion //Data Members

        #region Constructors
        /// <summary>
        /// Implements the draw filtering for cell focus hiding.
        /// </summary>
        internal HideFocusRectangleDrawFilter()
        {
            _previousFilter = null;
        }

        /// <summary>
        /// Implements the draw filtering for cell focus hiding.
        /// </summary>
        ///<param name="previousFilter">(optional) pre-existing filter created by a 3rd party.</param>
        internal HideFocusRectangleDrawFilter(IUIElementDrawFilter previousFilter)
        {
            _previousFilter = previousFilter;
        }
        #endregion //Constructors

        #region IUIElementDrawFilter Members

        public bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams)
        {
            if (drawPhase == DrawPhase.BeforeDrawFocus)
            {
                // This phase is handled here and is never passed to the previous filter, so that
                // filter cannot bring the focus drawing back.
                return true;
            }
            // With no previous filter, every other phase returns false and the control keeps its
            // default drawing.
            return _previousFilter != null && _previousFilter.DrawElement(drawPhase, ref drawParams);
        }

        public DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams)
        {
            var drawPhase = DrawPhase.BeforeDrawFocus;
            if (_previousFilter != null)
            {
                // The previous filter's phases are joined to ours so it is still called for every
                // phase it asked for. Dropping this would silently disable it.
                drawPhase = drawPhase | _previousFilter.GetPhasesToFilter(ref drawParams);
            }
            return drawPhase;
        }
        #endregion //IUIElementDrawFilter Members
    }
    #endregion
}
