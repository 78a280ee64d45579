/*
 * Speaks text from the input service through a TTS speaker, splitting it into sentences at '.',
 * '?' and '!'. A cancel request clears pending sentences and stops the speaker. Two inspector
 * buttons run a sample sentence and a cancel.
 */
using System.Collections.Generic;
using Meta.WitAi.TTS.Utilities;
using NaughtyAttributes;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTixPlatform.Systems.InputSystem.SpeechToText
{
	public class TextToSpeechVoiceSDK : MonoBehaviour
	{
		[SerializeField] private TTSSpeaker m_ttsSpeaker;

		private IInputService m_inputService;

		private Queue<string> m_textQueue = new Queue<string>();

		[Inject]
		private void Construct(IInputService inputService)
		{
			m_inputService = inputService;
		}

		private void Awake()
		{
			m_inputService.TextToSpeechRequested += OnTextToSpeechRequested;
			m_inputService.TextToSpeechCancelRequested += OnTextToSpeechCancelRequested;
		}

		private void OnDestroy()
		{
			m_textQueue.Clear();
			m_inputService.TextToSpeechRequested -= OnTextToSpeechRequested;
			m_inputService.TextToSpeechCancelRequested -= OnTextToSpeechCancelRequested;
		}

		private void OnTextToSpeechRequested(string text)
		{
			// The delimiters are dropped, and a trailing mark leaves an empty last entry. For
			// example, "Hi. Ok?" splits into "Hi", " Ok" and "".
			string[] split = text.Split('.', '?', '!');
			foreach (var sentence in split)
			{
				m_textQueue.Enqueue(sentence);
			}
			
			// While the speaker is busy, new text is only queued. The queue is emptied once its
			// sentences are passed to the speaker.
			if (!m_ttsSpeaker.IsSpeaking)
			{
				m_ttsSpeaker.SpeakQueuedTask(m_textQueue.ToArray());
				m_textQueue.Clear();
			}
		}

		private void OnTextToSpeechCancelRequested()
		{
			m_textQueue.Clear();
			m_ttsSpeaker.Stop();
		}

		/// <summary>
		/// An inspector button that speaks a fixed sample through the same path as a real request.
		/// </summary>
		[Button]
		private void TestVoice()
		{
			OnTextToSpeechRequested("Please listen to my voice, and check if this voice is sufficient. Otherwise, select another voice and try again.");
		}
		
		[Button]
		private void TextVoiceCancel()
		{
			OnTextToSpeechCancelRequested();
		}
	}
}
