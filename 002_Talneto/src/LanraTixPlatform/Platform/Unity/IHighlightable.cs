using UnityEngine;
using Talneto.LanraTix.Geology.Unity;
using Talneto.LanraTix.Platform.Unity.Selection;

namespace Talneto.LanraTixPlatform.Platform.Unity
{
    /// <summary>
    /// An object that can be outlined with a highlight state.
    /// </summary>
    public interface IHighlightable
    {
        /// <summary>
        /// Is the highlight enabled for this script.
        /// </summary>
        public bool HighlightEnabled { get; }
        
        /// <summary>
        /// The state that was last applied with SetHighlight.
        /// </summary>
        public OutlineState CurrentState { get; }
        
        /// <summary>
        /// Sets the highlight/outline to a given color.
        /// </summary>
        /// <param name="state"> Intensity of the outline</param>
        public void SetHighlight(OutlineState state);

        /// <summary>
        /// Sets value of the default size of the outline.
        /// </summary>
        public void SetDefaultSize(float size);
    }
}
