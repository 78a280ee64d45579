/*
 * Plays a sound when something is selected or hovered, listening to the injected selection service
 * from Awake until OnDestroy. The selected and hovered sounds share one cooldown, so any sound
 * mutes the next one for SecondsBetweenSounds.
 */
using System.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTix.Platform.Unity.Selection
{
    [RequireComponent(typeof(AudioSource))]
    public class SelectionAudioController : MonoBehaviour
    {
        public float SecondsBetweenSounds = 0.5f;
        public AudioClip SelectedSound;
        public AudioClip HoveredSound;

        private AudioSource m_audioSource;

        [Inject]
        private ISelectHoverService m_selectHoverService;

        private bool m_isDelay = false;

        private void Awake()
        {
            // The subscriptions below dereference the injected field, so injection has to happen
            // before Awake.
            m_audioSource = GetComponent<AudioSource>();

            m_selectHoverService.OnSelected += OnSelected;
            m_selectHoverService.OnSelectableHoverEnter += OnHovered;
        }
        private void OnDestroy()
        {
            m_selectHoverService.OnSelected -= OnSelected;
            m_selectHoverService.OnSelectableHoverEnter -= OnHovered;
        }

        /// <summary>
        /// A cleared selection (null), or a hover over no Selectable, plays nothing.
        /// </summary>
        private void OnSelected(Selectable selectable)
        {
            if (selectable != null)
            {
                PlaySound(SelectedSound);
            }
        }

        private void OnHovered(HitEventData eventdata)
        {
            if (eventdata.TargetSelectable != null)
            {
                PlaySound(HoveredSound);
            }
        }

        /// <summary>
        /// With the default 0.5 the flag stays set for 500 ms, and calls during that time are
        /// dropped, not queued.
        /// </summary>
        private async void PlaySound(AudioClip clip)
        {
            if (m_isDelay)
            {
                return;
            }

            m_audioSource.PlayOneShot(clip);

            m_isDelay = true;
            await Task.Delay(Mathf.RoundToInt(SecondsBetweenSounds * 1000));
            m_isDelay = false;
        }
    }
}
