using NaughtyAttributes;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Settings
{
    /// <summary>
    /// A catch-all container for strings that fit no other settings group.
    /// </summary>
    public interface IMiscellaneousStringSettings
    {
        /// <summary>
        /// Strings that are used wherever they are necessary in the application. Because we can't easily group these,
        /// they are just kept in 1 grabbag container instead of seperating them in multiple configs.
        /// </summary>
        public MiscellaneousStringSettings.StringSettings MiscellaneousStrings { get; }
    }
}
