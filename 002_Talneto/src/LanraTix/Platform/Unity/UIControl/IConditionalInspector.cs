using System;
using NaughtyAttributes;

namespace Talneto.LanraTix.Platform.Unity.UIControl
{
    /// <summary>
    /// Adds predicates that must all hold before the inspector is shown.
    /// </summary>
    public interface IConditionalInspector
    {
        /// <summary>
        /// Add a list of conditions that must be meet before showing the inspector
        /// </summary>
        /// <param name="conditional">List of conditionals</param>
        public void AddCondition(Func<Controllers.IItemViewModel, bool> conditional);
    }
}
