using System;

namespace Talneto.LanraTix.Platform.Unity.GameObjectComponents
{
    /// <summary>
    /// Supplies, as delegates, the state that transitions check when they are evaluated.
    /// </summary>
    public interface IInjectTransitionListeners
    {
        // permanent ownership, so we can reset to default
        Func<bool> GetActiveState { get; set; }
        /// <summary>
        /// Delegates are read each time Evaluate runs, so they return the current state, not a
        /// copied value.
        /// </summary>
        Func<bool> IsTransparent { get; set; }
        Func<float> ActiveOpacity { get; set; }
        /// <summary>
        /// Applies the results of the current delegates.
        /// </summary>
        void Evaluate();
    }
}
