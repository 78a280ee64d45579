using UnityEngine;
using UnityEngine.UI;

namespace Talneto.LanraTixPlatform.Systems.ProjectLoading
{
    /// <summary>
    /// The project loading bar; progress runs from 0 to 1.
    /// </summary>
    public class UILoadingBar : MonoBehaviour
    {
        [SerializeField] private Image m_fill;

        public float Progress { get; private set; }

        public void SetProgress(float progress)
        {
            Progress = Mathf.Clamp01(progress);
            if (m_fill != null) m_fill.fillAmount = Progress;
        }
    }
}
