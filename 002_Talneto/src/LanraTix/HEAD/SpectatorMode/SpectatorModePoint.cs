/*
 * Shows or hides a portal for one spectator location and moves the local user onto it. Awake looks
 * up three services, subscribes to the spectator-mode change event and evaluates once, and every
 * later event evaluates again. Evaluate fades the material's _Opacity toward maxOpacity when the
 * location index is taken and toward zero when it is free, with one coroutine running at a time.
 * OnDestroy removes the subscription made in Awake.
 */
using Talneto.LanraTix.HEAD.WorldTransition;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using System;
using System.Collections;
using UnityEngine;

namespace Talneto.LanraTix.HEAD.SpectatorMode
{
    public class SpectatorModePoint : MonoBehaviour
    {
        [SerializeField] private int locationIndex;
        [SerializeField] private Material material;
        [SerializeField] private float maxOpacity;
        [SerializeField] private float showSpeed;
        [SerializeField] private float hideSpeed;

        /// <summary>
        /// True after this client has been teleported to this point. Only Evaluate clears it, when
        /// it finds the location free, so further change events while the spot stays taken don't
        /// teleport again.
        /// </summary>
        private bool isTakenByClient = false;

        private ISpectatorModeService m_spectatorModeService;
        private IWorldTransitionService m_worldTransitionService;
        private IProjectService m_projectService;

        public void Awake()
        {
            m_spectatorModeService = ServiceContainer.Instance.GetService<ISpectatorModeService>();
            m_worldTransitionService = ServiceContainer.Instance.GetService<IWorldTransitionService>();
            m_projectService = ServiceContainer.Instance.GetService<IProjectService>();
            m_spectatorModeService.OnUsersOnSpectatorModeChanged += m_spectatorModeService_OnUsersOnSpectatorModeChanged;
            Evaluate();
        }

        public void OnDestroy()
        {
            m_spectatorModeService.OnUsersOnSpectatorModeChanged -= m_spectatorModeService_OnUsersOnSpectatorModeChanged;
        }

        private void m_spectatorModeService_OnUsersOnSpectatorModeChanged()
        {
            Evaluate();
            // The teleport applies only when this client is spectating and the service reports
            // this point's location index for it. Another client taking the spot only changes the
            // portal's visibility.
            if (m_spectatorModeService.IsInSpectatorMode() && m_spectatorModeService.TryGetLocationIndex(out int loci) && loci == locationIndex)
            {
                // With no project collection loaded, the teleport is skipped and the flag stays
                // false, so a later event can still teleport.
                if (!isTakenByClient && m_projectService.ProjectCollection != null)
                {
                    isTakenByClient = true;
                    m_worldTransitionService.UserTeleportInCurrentWorld(transform.position, m_projectService.ProjectCollection.transform.position);
                }
            }
        }

        private void Evaluate()
        {
            if (m_spectatorModeService.IsLocationIndexTaken(locationIndex))
            {
                Show();
                return;
            }
            Hide();
            isTakenByClient = false;
        }

        private void Show()
        {
            // Stopping every coroutine first keeps a show and a hide from both writing _Opacity at
            // once.
            StopAllCoroutines();
            StartCoroutine(AnimateToShowPortal());
        }

        private void Hide()
        {
            StopAllCoroutines();
            StartCoroutine(AnimateToHidePortal());
        }

        //====COROUTINE====//
        private IEnumerator AnimateToShowPortal(Action OnEnd = null)
        {
            // The ramp starts from the material's current value, so an interrupted fade carries on
            // from where it stopped. Example: from 0 with maxOpacity 0.8, showSpeed 2 and 60 fps,
            // each frame adds about 0.033, and the value reaches 0.8 after about 24 frames,
            // clamped on the last step. At or above maxOpacity, the loop is skipped.
            float opacity = material.GetFloat("_Opacity");

            while (opacity < maxOpacity)
            {
                opacity += showSpeed * Time.deltaTime;
                opacity = opacity > maxOpacity ? maxOpacity : opacity;

                material.SetFloat("_Opacity", opacity);
                yield return null;
            }

            OnEnd?.Invoke();
        }

        private IEnumerator AnimateToHidePortal(Action OnEnd = null)
        {
            float opacity = material.GetFloat("_Opacity");

            while (opacity > 0)
            {
                opacity -= hideSpeed * Time.deltaTime;
                opacity = opacity < 0 ? 0 : opacity;

                material.SetFloat("_Opacity", opacity);
                yield return null;
            }

            OnEnd?.Invoke();
        }
    }
}
