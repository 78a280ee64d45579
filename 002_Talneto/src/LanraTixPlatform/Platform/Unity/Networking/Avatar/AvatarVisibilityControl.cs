/*
 * Animates the linked PhotonUser avatar in or out each time the collaboration service raises
 * OnAvatarEnabled. It subscribes in Awake and unsubscribes in OnDestroy, so the service must be
 * injected through Construct before Awake runs.
 */
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTixPlatform.Platform.Unity.Networking.Avatar
{
    public class AvatarVisibilityControl : MonoBehaviour
    {
        [SerializeField]
        private global::Talneto.LanraTix.Platform.Unity.Networking.PhotonUser m_avatarObject;

        private ICollaborationService m_collaborationService;
        
        [Inject]
        private void Construct(ICollaborationService collaborationService)
        {
            m_collaborationService = collaborationService;
        }

        void Awake()
        {
            m_collaborationService.OnAvatarEnabled += OnAvatarEnabled;
        }

        private void OnDestroy()
        {
            m_collaborationService.OnAvatarEnabled -= OnAvatarEnabled;
        }

        /// <summary>
        /// The sender is ignored. A true flag animates the avatar in, and false animates it out.
        /// </summary>
        private void OnAvatarEnabled(object sender, bool enable)
        {
            if (enable)
            {
                m_avatarObject.AnimateAvatarIn();
                return;
            }
            
            m_avatarObject.AnimateAvatarOut();
        }
    }
}
