/*
 * Displays a source label and a content text. Setting the content hides the loader object, so the
 * loader stays visible until the first content arrives.
 */
using TMPro;
using UnityEngine;

namespace Talneto.LanraTixPlatform.Systems.InputSystem.SpeechToText
{
	public class TextBox : MonoBehaviour
	{
		[SerializeField] private TMP_Text m_sourceText;

		[SerializeField] private TMP_Text m_content;
		public string ContentText => m_content.text;

		[SerializeField] private GameObject m_loader;

		#region Public Methods

		public void SetSource(string source)
		{
			m_sourceText.text = source;
		}

		public void SetContent(string content)
		{
			m_loader.SetActive(false);
			m_content.text = content;
		}

		#endregion
	}
}
