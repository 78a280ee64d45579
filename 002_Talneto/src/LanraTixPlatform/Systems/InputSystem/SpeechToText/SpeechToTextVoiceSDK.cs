/*
 * Connects speech-to-text requests from the input service to a dictation service. On a request, it
 * keeps the caller's callback, notes whether the microphone recorder was recording and stops it,
 * subscribes to transcription events and activates dictation. Each full transcription is appended
 * to the text gathered so far, and the current partial is shown after it, with the combined text
 * sent to the callback on every update. On stop, it restores the recorder, deactivates dictation,
 * removes its listeners and clears the text and the callback.
 */
using System;
using System.Text;
using Meta.WitAi.Dictation;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTixPlatform.Systems.InputSystem.SpeechToText
{
	public class SpeechToTextVoiceSDK : MonoBehaviour
	{
		[SerializeField] private DictationService m_dictationService;

		private StringBuilder m_text;
		private string m_activeText;
		private StringBuilder m_separator;

		private IInputService m_inputService;
		private LanraTix.Platform.Unity.Microphone.IMicrophoneService m_microphoneService;

		/// <summary>
		/// The number of line breaks placed between successive transcriptions.
		/// </summary>
		[SerializeField] private int linesBetweenActivations = 2;

		[SerializeField, Multiline]
		private string activationSeparator = string.Empty;

		private Action<string> m_inputTextAction;
		private bool m_isMicRecording;

		[Inject]
		private void Construct(IInputService inputService,
			LanraTix.Platform.Unity.Microphone.IMicrophoneService microphoneService)
		{
			m_inputService = inputService;
			m_microphoneService = microphoneService;
		}

		private void Awake()
		{
			m_inputService.SpeechToTextRequested += OnSpeechToTextRequested;
			m_inputService.SpeechToTextStopped += OnSpeechToTextStopped;
			m_text = new StringBuilder();
			m_separator = new StringBuilder();
			// The separator is built once in Awake: first the line breaks, then
			// activationSeparator. For example, 2 with "---" gives two newlines followed by "---".
			for (int i = 0; i < linesBetweenActivations; i++)
			{
				m_separator.AppendLine();
			}

			if (!string.IsNullOrEmpty(activationSeparator))
				m_separator.Append(activationSeparator);
		}

		private void OnSpeechToTextRequested(Action<string> action)
		{
			m_inputTextAction = action;
			// The recorder state is read before stopping it, so OnSpeechToTextStopped can restore
			// it later.
			m_isMicRecording = m_microphoneService.GetRecorder.IsRecording;
			m_microphoneService.GetRecorder.StopRecording();
			m_dictationService.DictationEvents.OnFullTranscription.AddListener(OnFullTranscription);
			m_dictationService.DictationEvents.OnPartialTranscription.AddListener(OnPartialTranscription);
			m_dictationService.Activate();
		}

		private void OnSpeechToTextStopped()
		{
			if (m_isMicRecording)
			{
				m_microphoneService.GetRecorder.StartRecording();
			}
			else
			{
				m_microphoneService.GetRecorder.StopRecording();
			}

			m_dictationService.Deactivate();
			m_dictationService.DictationEvents.OnFullTranscription.RemoveListener(OnFullTranscription);
			m_dictationService.DictationEvents.OnPartialTranscription.RemoveListener(OnPartialTranscription);
			// A fresh builder makes the next request start from empty text.
			m_text = new StringBuilder();
			m_inputTextAction = null;
		}

		private void OnFullTranscription(string text)
		{
			// The partial text is dropped because the full transcription now covers it.
			m_activeText = string.Empty;
			if (m_text.Length > 0)
				m_text.Append(m_separator);
			m_text.Append(text);
			OnTranscriptionUpdated();
		}

		private void OnPartialTranscription(string text)
		{
			m_activeText = text;
			OnTranscriptionUpdated();
		}

		private void OnTranscriptionUpdated()
		{
			var finalText = new StringBuilder();
			finalText.Append(m_text);

			// For example, gathered text "Hello" with the partial "wor" gives "Hello", then the
			// separator, then "wor".
			if (!string.IsNullOrEmpty(m_activeText))
			{
				if (finalText.Length > 0)
					finalText.Append(m_separator);

				if (!string.IsNullOrEmpty(m_activeText))
					finalText.Append(m_activeText);
			}

			m_inputTextAction?.Invoke(finalText.ToString());
		}
	}
}
