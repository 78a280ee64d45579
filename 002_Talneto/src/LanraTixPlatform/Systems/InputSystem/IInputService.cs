using System;
using UnityEngine;

namespace Talneto.LanraTixPlatform.Systems.InputSystem
{
    /// <summary>
    /// Service that takes care of providing input from the panels to the correct objects.
    /// </summary>
    public interface IInputService
    {
        /// <summary>
        /// Raised with the details of a requested panel, so the panel side can open it.
        /// </summary>
        public event Action<FloatingPanelInfo> PanelRequested;
        /// <summary>
        /// Carries the callback that receives the recognised text.
        /// </summary>
        public event Action<Action<string>> SpeechToTextRequested;
        public event Action SpeechToTextStopped;
        /// <summary>
        /// Raised with the type of panel to close.
        /// </summary>
        public event Action<FloatingPanelType> PanelCloseRequested;
        /// <summary>
        /// Raised with the text to read aloud.
        /// </summary>
        public event Action<string> TextToSpeechRequested;
        public event Action TextToSpeechCancelRequested;

        /// <summary>
        /// Close the floating input panel
        /// </summary>
        /// <param name="floatingPanelType">The panel we want to close</param>
        public void CloseFloatingPanel(FloatingPanelType floatingPanelType);

        /// <summary>
        /// Request the floating panel of a given type to become active.
        /// </summary>
        /// <param name="floatingPanelType">Panel type that is requested.</param>
        /// <param name="followerTransform">Object the panel should fold out from.</param>
        /// <param name="targetedTransform">Object the panel should be targeting too.</param>
        /// <param name="inputPanelPosition">At what position the panel should be, relative to the target without the target having an implicit size.</param>
        public void RequestFloatingPanel(FloatingPanelType floatingPanelType, RectTransform followerTransform, RectTransform targetedTransform = null, InputPanelPosition inputPanelPosition = InputPanelPosition.Bottom);
        
        /// <summary>
        /// Request to listen and store the spoken words in the given action 
        /// </summary>
        /// <param name="setTextFunc">Action that takes the spoken words as an input</param>
        public void RequestSpeechToText(Action<string> setTextFunc);
        
        /// <summary>
        /// Call to stop currently active speech to text
        /// </summary>
        public void StopSpeechToText();

        /// <summary>
        /// Request the service to read out a piece of text
        /// </summary>
        /// <param name="text">The text to be spoken out loud</param>
        public void RequestTextToSpeech(string text);

        /// <summary>
        /// Request to stop any probably ongoing text to speech readout
        /// </summary>
        public void RequestTextToSpeechCancel();
    }
}
