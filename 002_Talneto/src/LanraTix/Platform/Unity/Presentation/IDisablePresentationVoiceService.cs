using System;

using Talneto.LanraTix.Platform.Core.Services.Interfaces;

namespace Talneto.LanraTix.Platform.Unity.Presentation
{
    /// <summary>
    /// Turns automatic playback of step voice on or off.
    /// </summary>
    public interface IDisablePresentationVoiceService : IService
    {
        public bool IsVoiceEnabled { get; }
        public event Action OnVoiceDisabledChanged;
        /// <summary>
        /// isLocked is true to disable autoplay and false to enable it. OnVoiceDisabledChanged
        /// fires afterwards.
        /// </summary>
        public void ToggleAutoPlayVoice(bool isLocked);
    }
}
