/*
 * Drives one probe tooltip that follows a pointer over probe hover targets and can be pinned in
 * place by click-and-hold. Hover-enter events record a target for each hand and show its instant
 * info. While unpinned, Update moves the tooltip toward the active interactor's hit point, writes
 * that position to the probe service and refreshes the instant values. A completed hold on a
 * project collection pins the tooltip under that collection and starts long-calculation info with
 * a fresh cancellation token. Unpinning, from the button or when a project starts closing,
 * restores the original parent and hides the tooltip.
 */
using Talneto.LanraTix.Platform.Unity.Project;
using Talneto.LanraTix.Platform.Unity.Selection;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Systems.Tooltip;
using System.Threading;
using System.Collections.Generic;
using Talneto.LanraTix.HEAD.Systems;
using Talneto.LanraTixPlatform.Platform.Unity.Extensions;
using Talneto.LanraTix.HEAD.Systems.ControllerInput;
using Talneto.LanraTix.Platform.Systems.ContextMenus;
using DG.Tweening;
using Talneto.LanraTix.Platform.Unity.Settings;
using Talneto.LanraTix.Platform.Unity.Utils;
using Talneto.LanraTixPlatform.Platform.Unity.Services.Interfaces;
using Talneto.LanraTixPlatform.Systems.ObjectManipulation;

namespace Talneto.LanraTix.Systems.Probe
{
    /// <summary>
    /// A hovering object that Probe service provides the value for
    /// </summary>
    public class ProbeOnPointerPinnable : MonoBehaviour, IClickAndHoldUser
    {
        /// <summary>
        /// The setter acts only on a change, so pointer requirements are added and removed in
        /// pairs; setting the same value again does nothing.
        /// </summary>
        public bool IsHovering
        {
            get => m_isHovering;
            private set
            {
                if (m_isHovering == value) return;
                m_isHovering = value;
                if (m_isHovering)
                {
                    m_controllerInputService.AddPointerRequirement(this);
                }
                else
                {
                    m_controllerInputService.RemovePointerRequirement(this);
                }
            }
        }

        /// <summary>
        /// The setter moves the HoverTargetUpdated subscription from the old target to the new one;
        /// setting null only unsubscribes.
        /// </summary>
        public ProbeHoverTarget CurrentPinnedProbeHoverTarget
        {
            get => m_currentHoverTarget;
            set
            {
                if (m_currentHoverTarget != null)
                {
                    m_currentHoverTarget.HoverTargetUpdated -= OnHoverTargetUpdated;
                }

                m_currentHoverTarget = value; 

                if (m_currentHoverTarget != null)
                {
                    m_currentHoverTarget.HoverTargetUpdated += OnHoverTargetUpdated;
                }
            }
        }

        [SerializeField]
        private TooltipWithInfoFields m_tooltip;
        [SerializeField]
        private Button unpinButton;
        [SerializeField]
        private FixedScale m_fixedScale;
        [SerializeField]
        private float m_followSpeed = 30;

        [Space]
        private ITooltipService m_tooltipService;
        private IProbeService m_probeService;
        private ISelectHoverService m_selectHoverService;
        private IPointerService m_pointerService;
        private IControllerInputService m_controllerInputService;
        private IDisplayStringSettings m_displayStringSettings;
        private IProjectOpenAndCloseService m_projectOpenAndCloseService;
        private ColorSettings m_colorSettings;

        /// <summary>
        /// The interactor whose pointer the tooltip follows. It is set only on hover enter while
        /// unpinned, and Update does nothing while it is null.
        /// </summary>
        private ILanraTixInteractor m_currentInteractor = null;
        private bool m_isHovering = false;
        private bool m_isPinned = false;
        private Transform m_originalParent;
        /// <summary>
        /// Recreated on each pin, after the previous source is cancelled.
        /// </summary>
        private CancellationTokenSource m_tokenSource;
        private Dictionary<string, Color> m_valueColorOverwrites;
        /// <summary>
        /// Holds the latest hover target for each hand, overwritten on each hover enter; this class
        /// never removes entries.
        /// </summary>
        private Dictionary<LanraTixHandedness, ProbeHoverTarget> m_pointerTargets = new();

        private ProbeHoverTarget m_currentHoverTarget;

        [Inject]
        public void Construct(
            IProbeService probeService, 
            ITooltipService tooltipService,
            ISelectHoverService selectHoverService,
            IPointerService pointerService,
            IControllerInputService controllerInputService,
            IDisplayStringSettings displayStringSettings,
            IProjectOpenAndCloseService projectOpenAndCloseService,
            ColorSettings colorSettings)
        {
            m_probeService = probeService;
            m_tooltipService = tooltipService;
            m_selectHoverService = selectHoverService;
            m_pointerService = pointerService;
            m_controllerInputService = controllerInputService;
            m_displayStringSettings = displayStringSettings;
            m_projectOpenAndCloseService = projectOpenAndCloseService;
            m_colorSettings = colorSettings;
        }

        /// <summary>
        /// Reads the injected settings and project service, so injection must happen before Awake.
        /// </summary>
        private void Awake()
        {
            m_originalParent = transform.parent;
            unpinButton.gameObject.SetActive(false);
            // Tooltip values equal to the pin-to-calculate or calculating display names are drawn
            // in the blue color.
            m_valueColorOverwrites = new Dictionary<string, Color>
            {
                { m_displayStringSettings.DisplayNames.PinToCalculate, m_colorSettings.LanraTixBlue },
                { m_displayStringSettings.DisplayNames.Calculating, m_colorSettings.LanraTixBlue },
            };
            m_tooltip.ValueColorOverwrites = m_valueColorOverwrites;

            // Subscribed here and removed in OnDestroy, not in OnDisable, so a closing project
            // unpins the tooltip even while this object is disabled.
            m_projectOpenAndCloseService.OnStartProjectClosing += OnStartProjectClosing;
        }

        private void OnEnable()
        {
            m_probeService.OnProbeEnabled += OnProbeEnabled;
            m_selectHoverService.OnObjectHoverEnter += HoverEnter;
            m_tooltipService.OnShowTooltipOnPointer += OnShowOtherTooltip;

            m_controllerInputService.ClickAndHoldTypeChanged += OnClickAndHoldAchieved;
            unpinButton.onClick.AddListener(Unpin);
        }


        private void OnDisable()
        {
            m_probeService.OnProbeEnabled -= OnProbeEnabled;
            m_selectHoverService.OnObjectHoverEnter -= HoverEnter;
            m_tooltipService.OnShowTooltipOnPointer -= OnShowOtherTooltip;

            m_controllerInputService.ClickAndHoldTypeChanged -= OnClickAndHoldAchieved;
            unpinButton.onClick.RemoveListener(Unpin);
        }

        /// <summary>
        /// Each guard skips the frame: probe off, another pointer tooltip showing, not hovering, or
        /// no interactor.
        /// </summary>
        private void Update()
        {
            if (!m_probeService.ProbeEnabled) return;
            if (m_tooltipService.IsTooltipOnPointerShowing) return;
            if (!IsHovering) return;
            if (m_currentInteractor == null) return;

            if (!m_isPinned)
            {
                SetPointerPosition();
            }

            // Instant values refresh every frame only while unpinned; a pinned tooltip is updated
            // by long-calculation callbacks instead.
            if (m_pointerTargets.TryGetValue(m_currentInteractor.LanraTixHandedness, out var value))
            {
                if (m_tooltip.IsShowing && !m_isPinned)
                {
                    m_tooltip.CheckKeysAndUpdateValues(value.GetInfoFields_Instant());
                }
            } 
        }

        private void OnHoverTargetUpdated()
        {
            // Needs m_tokenSource to exist; OnClickAndHoldAchieved creates it before its first
            // call here. The callback drops results once the tooltip is unpinned.
            m_tooltip.Text = CurrentPinnedProbeHoverTarget.GetTooltipTitle();
            m_tooltip.SetInfoFields(CurrentPinnedProbeHoverTarget.GetInfoFields_LongCalculation(dict =>
            {
                if (m_isPinned) m_tooltip.UpdateValues(dict);
            }, m_tokenSource.Token));
        }

        private void OnDestroy()
        {
            m_projectOpenAndCloseService.OnStartProjectClosing -= OnStartProjectClosing;
        }

        private void OnClickAndHoldAchieved(object sender, ClickAndHoldEventArgs clickAndHoldEventArgs)
        {
            // Only a completed hold while hovering counts; other hold states are ignored.
            if (!IsHovering || clickAndHoldEventArgs.ClickAndHoldType != ClickAndHoldType.achieved) return;

            clickAndHoldEventArgs.LanraTixInteractor.TryGetTargetGameObject(out var targetObject);
            var projectCollection = targetObject == null ? null : targetObject.GetComponentInParent<ProjectCollection>();

            // Pinning needs the held object to sit under a ProjectCollection, which becomes the
            // new parent.
            if (projectCollection == null) return;

            // When a pinned tooltip is pinned again, it tweens to the new hit point over half a
            // second and the probe ray is updated.
            if (m_isPinned && clickAndHoldEventArgs.LanraTixInteractor.TryGetPointerPositionOnObject(out var position))
            {
                transform.DOMove(position, .5f).SetEase(Ease.OutExpo);
                m_probeService.PointerProbePosition = position;
                m_probeService.PointerStartPoint = clickAndHoldEventArgs.LanraTixInteractor.GetRaycastOrigin();
            }

            m_isPinned = true;
            m_tooltip.SetTooltipInteractivity(true);

            transform.SetParent(projectCollection.transform);
            unpinButton.gameObject.SetActive(true);

            m_tokenSource?.Cancel();
            m_tokenSource = new CancellationTokenSource();
            // Uses the hand that performed the hold. If that hand has no recorded target, the
            // tooltip keeps its instant fields and no pinned target is set.
            if (m_pointerTargets.TryGetValue(clickAndHoldEventArgs.LanraTixInteractor.LanraTixHandedness, out var val))
            {
                CurrentPinnedProbeHoverTarget = val;
                OnHoverTargetUpdated();
            }

            m_fixedScale.enabled = true;
        }

        /// <summary>
        /// Clearing the pinned target unsubscribes its update event, and the long-calculation
        /// callback checks m_isPinned, so a pending result no longer changes the tooltip.
        /// </summary>
        private void Unpin()
        {
            m_isPinned = false;
            m_tooltip.SetTooltipInteractivity(false);

            transform.SetParent(m_originalParent);
            m_tooltip.HideTooltip();
            unpinButton.gameObject.SetActive(false);
            CurrentPinnedProbeHoverTarget = null;
            m_fixedScale.enabled = false;
        }

        private void SetPointerPosition()
        {
            if (m_currentInteractor.TryGetPointerPositionOnObject(out var position))
            {
                // Smooths movement toward the hit point. With m_followSpeed 30 at 60 fps, t is
                // 0.5, so the tooltip closes half the remaining gap each frame. At low frame rates
                // t above 1 is clamped by Lerp, so the tooltip snaps to the hit point.
                var finalPosition = Vector3.Lerp(transform.position, position, Time.deltaTime * m_followSpeed);
                transform.position = finalPosition;
                // The probe service receives the smoothed position and the ray origin, which the
                // grid property provider uses to build its probe ray.
                m_probeService.PointerProbePosition = finalPosition;
                m_probeService.PointerStartPoint = m_currentInteractor.GetRaycastOrigin();
            }
        }

        private void HoverEnter(HitEventData eventData)
        {
            // While an unpinned tooltip shows, a hover from the other hand is ignored. A hover
            // from the same hand hides the tooltip before a new target may be shown.
            if (m_tooltip.IsShowing && !m_isPinned)
            {
                if (m_currentInteractor?.LanraTixHandedness != eventData?.LanraTixInteractor.LanraTixHandedness) return;

                IsHovering = false;
                m_tooltip.HideTooltip();
            }

            if (!m_probeService.ProbeEnabled) return;
            if (m_tooltipService.IsTooltipOnPointerShowing) return;

            var gameObject = eventData.TargetObject;
            
            // Objects under an AttachedObjectsParent never get a probe tooltip.
            if (gameObject.TryGetParentComponent<AttachedObjectsParent>(out _, true)) return;

            if (gameObject.TryGetParentComponent(out ProbeHoverTarget probeHoverTarget, true))
            {
                // TryAdd fails when the hand already has an entry, so the indexer overwrites it.
                if (!m_pointerTargets.TryAdd(eventData.LanraTixInteractor.LanraTixHandedness, probeHoverTarget))
                {
                    m_pointerTargets[eventData.LanraTixInteractor.LanraTixHandedness] = probeHoverTarget;
                }

                IsHovering = true;
                // While pinned, the hand's target is still recorded but the pinned tooltip is left
                // unchanged.
                if (!m_isPinned)
                {
                    m_currentInteractor = eventData.LanraTixInteractor;
                    m_tooltip.Text = probeHoverTarget.GetTooltipTitle();
                    m_tooltip.SetInfoFields(probeHoverTarget.GetInfoFields_Instant());
                    m_tooltip.ShowTooltip();
                }
            } 
        }

        private void OnProbeEnabled(bool enabled)
        {
            if (!enabled)
            {
                m_tooltip.HideTooltip();
                return;
            }

            // Turning the probe back on shows the tooltip again only if it is pinned; an unpinned
            // one waits for the next hover.
            if (enabled && m_isPinned)
            {
                m_tooltip.ShowTooltip();
            }
        }

        /// <summary>
        /// Any other pointer tooltip hides this one, and Update and HoverEnter stay idle while that
        /// other tooltip shows.
        /// </summary>
        private void OnShowOtherTooltip(string value)
        {
            if (m_tooltip.IsShowing)
            {
                m_tooltip.HideTooltip();
            }
        }

        /// <summary>
        /// True only for objects under a ProbeHoverTarget and not under an AttachedObjectsParent,
        /// and only while this tooltip is showing.
        /// </summary>
        public bool IsGameObjectSuitable(GameObject gameObject)
        {
            if (gameObject.TryGetParentComponent<AttachedObjectsParent>(out _, true)) 
                return false;

            if (!gameObject.TryGetParentComponent<ProbeHoverTarget>(out _, true)) return false;

            return m_tooltip.IsShowing;
        }

        private void OnStartProjectClosing()
        {
            Unpin();
        }
    }
}
