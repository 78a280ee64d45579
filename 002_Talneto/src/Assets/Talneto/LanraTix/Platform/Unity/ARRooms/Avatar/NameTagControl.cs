using TMPro;
using UnityEngine;

namespace Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar
{
    /// <summary>
    /// The name tag above another participant's avatar.
    /// </summary>
    public class NameTagControl : MonoBehaviour
    {
        [SerializeField] private TMP_Text m_nameText;

        public void SetName(string name)
        {
            if (m_nameText != null) m_nameText.text = name;
        }
    }
}
