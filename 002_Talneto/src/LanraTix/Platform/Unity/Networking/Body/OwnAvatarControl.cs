/*
 * Keeps the local player's avatar renderers in step with the collaboration service's hands
 * setting. After injection, Initialize subscribes to the service's hands-enabled event and applies
 * the current value once, and OnDestroy unsubscribes.
 */
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Utils;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTix.Platform.Unity.Networking.Body
{
    public class OwnAvatarControl : MonoBehaviour, IInitializable
    {
        public SkinnedMeshRenderer Body;
        public SkinnedMeshRenderer Hands;

        private ICollaborationService m_collabService;

        /// <summary>
        /// Initialize is both an inject method and the IInitializable entry point, so it can run
        /// twice; this flag makes the second call do nothing, so the handler is added only once.
        /// </summary>
        private bool m_isInit = false;

        [Inject]
        public void Construct(ICollaborationService collabService)
        {
            m_collabService = collabService;
        }

        public void OnDestroy()
        {
            if (m_collabService != null)
            {
                m_collabService.OnHandsEnabled -= Service_OnHandsEnabled;
            }
        }

        [Inject]
        public void Initialize()
        {
            if (m_isInit)
            {
                return;
            }

            m_isInit = true;
            m_collabService.OnHandsEnabled += Service_OnHandsEnabled;
            ShowHands(m_collabService.HandsEnabled);
        }

        private void Service_OnHandsEnabled(object sender, bool enabled)
        {
            ShowHands(enabled);
        }

        /// <summary>
        /// Shows and hides the Hands of the players own avatar.
        /// </summary>
        /// <param name="show"></param>
        public void ShowHands(bool show)
        {
            // Body and Hands are always switched together, so hiding the hands also hides the body
            // renderer.
            Body.enabled = show;
            Hands.enabled = show;
        }
    }

}
