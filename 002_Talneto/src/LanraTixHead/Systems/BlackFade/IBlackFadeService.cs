using System;
using System.Threading.Tasks;

namespace Talneto.LanraTixHead.Systems.BlackFade
{
    /// <summary>
    /// Fades the view to black and back, across every registered fader.
    /// </summary>
    public interface IBlackFadeService
    {
        /// <summary>
        /// Start and complete events come in pairs for each direction of the fade.
        /// </summary>
        public event Action OnFadeOutStart;
        public event Action OnFadeOutComplete;
        public event Action OnFadeInStart;
        public event Action OnFadeInComplete;

        /// <summary>
        /// Register a fader that takes part in the fading.
        /// </summary>
        /// <param name="blackFader">The fader to add.</param>
        public void AddBlackFader(BlackFader blackFader);

        /// <summary>
        /// Fade out to black.
        /// </summary>
        public Task FadeOut();

        /// <summary>
        /// Fade in from black.
        /// </summary>
        public Task FadeIn();

        /// <summary>
        /// Unregister a fader.
        /// </summary>
        /// <param name="blackFader">The fader to remove.</param>
        public void RemoveBlackFader(BlackFader blackFader);
    }
}
