using NaughtyAttributes;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Settings
{
    /// <summary>
    /// Gives grouped access to the user-facing strings, so text stays in one settings asset.
    /// </summary>
    public interface IDisplayStringSettings
    {
        /// <summary> The names of several entities that can be displayed to the user. </summary>
        public DisplayStringSettings.StringSettings DisplayNames { get; }

        /// <summary> The text for other displayed texts in the application. </summary>
        public DisplayStringSettings.AppInfoStrings AppInfoText { get; }

        /// <summary> The text for errors displayed to the user. </summary>
        public DisplayStringSettings.ConnectionErrorStrings ConnectionErrorText { get; }

        /// <summary> Text for dialogs and other connection-related displayed texts .</summary>
        public DisplayStringSettings.ConnectionDescriptionStrings ConnectionDescriptions { get; }

        /// <summary> Text for dialogs and other input validations texts .</summary>
        public DisplayStringSettings.InputValidationErros InputValidationErrosText { get; }
    }
}
