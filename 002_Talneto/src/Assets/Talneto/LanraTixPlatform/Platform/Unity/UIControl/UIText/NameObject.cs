/*
 * Sets the text shown by one TextMeshPro label on request.
 */
using TMPro;
using UnityEngine;

namespace Assets.Talneto.LanraTixPlatform.Platform.Unity.UIControl.UIText {
 
  public class NameObject : MonoBehaviour {
      [SerializeField] private TMP_Text m_nameText;

      public void ChangeText(string text)
      {
        m_nameText.text = text;
      }
  }

}
