/*
 * Handles muting and icon switching for a volume button with a hover slider. Clicking while
 * audible remembers the slider value and sets it to 0; clicking while muted restores the
 * remembered value, which starts at 0.4. Each slider change counts the volume as off below 0.01
 * and shows the off, low or high icon to match.
 */
using Talneto.LanraTix.Platform.Unity.UIControl;
using UnityEngine;
using UnityEngine.UI;

namespace Talneto.LanraTix.Platform.Unity.ARRooms.UIControls.Video
{
    public class VideoControlBar_Volume : MonoBehaviour
    {
        [SerializeField] private ButtonWithHoverSlider m_buttonWithSlider;
        [SerializeField] private Image m_volumeOffIcon;
        [SerializeField] private Image m_volumeLowIcon;
        [SerializeField] private Image m_volumeHighIcon;

        private bool m_isVolumeOff;
        private float m_unmuteVolumeLevel = 0.4f;

        void OnEnable()
        {
            m_buttonWithSlider.OnButtonClick += OnVolumeClicked;
            m_buttonWithSlider.OnSliderValueChange += OnVolumeChange;
        }

        void OnDisable()
        {
            m_buttonWithSlider.OnButtonClick -= OnVolumeClicked;
            m_buttonWithSlider.OnSliderValueChange -= OnVolumeChange;
        }

        /// <summary>
        /// The argument is not used; the current value is read from the control instead.
        /// </summary>
        private void OnVolumeClicked(float currentSliderValue)
        {
            if (!m_isVolumeOff)
            {
                m_unmuteVolumeLevel = m_buttonWithSlider.Value;
                m_buttonWithSlider.Value = 0f;
                return;
            }

            m_buttonWithSlider.Value = m_unmuteVolumeLevel;
        }

        private void OnVolumeChange(float value)
        {
            // For example, 0.005 counts as off, so the next click restores the saved level instead
            // of muting.
            m_isVolumeOff = value < 0.01f;
            if (m_volumeOffIcon)
            {
                m_volumeOffIcon.gameObject.SetActive(m_isVolumeOff);
            }
            if (m_volumeLowIcon)
            {
                m_volumeLowIcon.gameObject.SetActive(!m_isVolumeOff && value < 0.5f);
            }
            if (m_volumeHighIcon)
            {
                m_volumeHighIcon.gameObject.SetActive(value > 0.5f);
            }
        }
    }
}
