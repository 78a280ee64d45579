/*
 * Shows and hides one menu panel type as the menu panels service reports state changes for that
 * type. It does this either by toggling an MRTK canvas object or by running open and close
 * animations on a CanvasGroup. The close button, project load and project close all only send
 * requests to the service, and the panel acts when the service's event comes back with a new
 * state. On enable it takes the service's current state, and on opening from Default or
 * NotAvailable it is placed in front of the camera or at the pointer hit.
 */
using System;
using Talneto.LanraTix.Geology.Unity.Application;
using Talneto.LanraTix.Platform.Unity.Presentation.Scripts.Service;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using DG.Tweening;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Talneto.LanraTix.Platform.Systems.MenuPanels
{
    public class MenuPanel : MonoBehaviour, IProjectCloseHandler, IProjectHandler
    {
        /// <summary>
        /// The type that the service's state and events are keyed by.
        /// </summary>
        [SerializeField] private MenuPanelType m_menuPanelType;
        [SerializeField] private bool m_isMRTKPanel;
        /// <summary>
        /// These fields are used only for non-MRTK panels, and the close button may be left unset.
        /// </summary>
        [SerializeField, HideIf(nameof(m_isMRTKPanel))] private CanvasGroup m_canvasGroup;
        [SerializeField, HideIf(nameof(m_isMRTKPanel))] private Button m_closeButton;
        [SerializeField, ShowIf(nameof(m_isMRTKPanel))] private GameObject m_canvasObject;

        [Space]
        [SerializeField] private WhereToOpenPanel m_whereToOpenPanel;
        [SerializeField, ShowIf(nameof(m_whereToOpenPanel), WhereToOpenPanel.InFrontOfUser), Tooltip("Distance from the users head.")]
        private float m_spawnDistance = 0.8f;

        [SerializeField, ShowIf(nameof(m_whereToOpenPanel), WhereToOpenPanel.AtPointerPosition), Tooltip("Set negative to spawn closer, or positive to spawn further away.")]
        private float m_pointerDepthOffset = -0.1f;

        [SerializeField] private bool m_closeOnProjectClose;
        [SerializeField] private bool m_openOnProjectLoad;
        [SerializeField, ShowIf(nameof(m_openOnProjectLoad))] private bool m_openForStory;

        public bool UseUserMenuScaling;
        
        [ShowNativeProperty] 
        public MenuPanelState State { get; private set; }
        public WhereToOpenPanel OpenPanelOption { get => m_whereToOpenPanel; set => m_whereToOpenPanel = value; }

        private AnimationSettings m_animationSettings;
        private IMenuPanelsService m_menuPanelsService;
        private IPointerService m_pointerService;
        private IProjectLoadAndCloseEventsService m_projectLoadAndCloseEventsService;
        private IPresentationSetupService m_presentationSetupService;
        private IProjectLoadingService m_projectLoadingService;

        private Sequence m_sequence;
        private Transform m_cameraTransform;

        public int ProjectCloseCallbackIndex => 0;

        [Inject]
        public void Construct(
            AnimationSettings animationSettings,
            IMenuPanelsService menuPanelsService,
            IPointerService pointerService,
            IProjectLoadAndCloseEventsService projectLoadAndCloseEventsService,
            IPresentationSetupService presentationSetupService,
            IProjectLoadingService projectLoadingService)
        {
            m_animationSettings = animationSettings;
            m_menuPanelsService = menuPanelsService;
            m_pointerService = pointerService;
            m_projectLoadAndCloseEventsService = projectLoadAndCloseEventsService;
            m_presentationSetupService = presentationSetupService;
            m_projectLoadingService = projectLoadingService;
        }

        private void Awake()
        {
            m_projectLoadingService.LoadingChanged += OnLoadingChanged;
            // Cached once, so a main camera must exist by Awake.
            m_cameraTransform = Camera.main.transform;
            m_projectLoadAndCloseEventsService.Register(this);
        }

        private void OnEnable()
        {
            if (m_closeButton != null)
            {
                m_closeButton.onClick.AddListener(CloseViaButton);
            }

            m_menuPanelsService.PanelStateChanged += OnPanelStateChanged;

            // Events fired while disabled were missed, so the state is read from the service
            // again.
            var state = m_menuPanelsService.GetPanelState(m_menuPanelType);
            var active = state == MenuPanelState.Open;
            State = state;

            if (active)
            {
                SetPosition();
            }

            if (m_isMRTKPanel)
            {
                m_canvasObject.SetActive(active);
            }
            else
            {
                // On enable the state is applied at once, without animation.
                m_canvasGroup.alpha = (float)(active ? 1 : 0);
                m_canvasGroup.gameObject.SetActive(active);
                m_canvasGroup.interactable = active;
            }
        }

        private void OnDisable()
        {
            m_projectLoadingService.LoadingChanged -= OnLoadingChanged;
            if (m_closeButton != null)
            {
                m_closeButton.onClick.RemoveListener(CloseViaButton);
            }

            m_menuPanelsService.PanelStateChanged -= OnPanelStateChanged;
        }

        private void OnDestroy()
        {
            m_projectLoadAndCloseEventsService.UnRegister(this);
        }

        public void ChangePanelState(MenuPanelState menuPanelState)
        {
            m_menuPanelsService.RequestPanelStateChange(m_menuPanelType, menuPanelState);
        }

        private void OnPanelStateChanged(object sender, PanelEventArgs e)
        {
            // Events for other panel types, or for the state already held, are ignored. State is
            // set after Open or Close, so Open still sees the previous state.
            if (e.Type == m_menuPanelType && e.State != State)
            {
                if (e.State == MenuPanelState.Open)
                {
                    Open();
                }
                else
                {
                    Close();
                }

                State = e.State;
            }
        }

        private void CloseViaButton()
        {
            ChangePanelState(MenuPanelState.Closed);
        }

        [Button]
        private void Open()
        {
            // A panel reopened from Closed keeps its last position, while a first open from
            // Default gets positioned.
            if (State is MenuPanelState.Default or MenuPanelState.NotAvailable)
            {
                SetPosition();
            }

            if (m_isMRTKPanel)
            {
                m_canvasObject.SetActive(true);
            }
            else
            {
                // Stops a running tween so that an open and a close never animate at once.
                m_sequence?.Kill();
                m_sequence = m_animationSettings.OpenPanelAnimationWithoutScaling(m_canvasGroup, 
                    State == MenuPanelState.Closed);
            }
        }

        [Button]
        private void Close()
        {
            if (m_isMRTKPanel)
            {
                m_canvasObject.SetActive(false);
            }
            else
            {
                m_sequence?.Kill();
                m_sequence = m_animationSettings.ClosePanelAnimationWithoutScaling(m_canvasGroup, false);
            }
        }

        private void SetPosition()
        {
            switch (m_whereToOpenPanel)
            {
                case WhereToOpenPanel.InFrontOfUser:
                    SetPositionInFrontOfUser();
                    break;
                case WhereToOpenPanel.AtPointerPosition:
                    SetPositionAtPointer();
                    break;
                case WhereToOpenPanel.KeepPosition:
                default:
                    break;
            }
        }

        

        private void SetPositionAtPointer()
        {
            // Without a pointer hit on an object, the panel opens in front of the user instead.
            if (m_pointerService.PrimaryPointer.TryGetPointerPositionOnObject(out Vector3 positionOnObject))
            {
                // Camera forward (0, 0, 1) with the -0.1 offset moves the panel to 0.1 units
                // before the hit point.
                Vector3 offset = m_cameraTransform.forward * m_pointerDepthOffset;

                transform.position = positionOnObject + offset;
                // Only the yaw follows the camera, and the panel keeps its own pitch and roll.
                transform.eulerAngles = new Vector3(transform.eulerAngles.x, m_cameraTransform.eulerAngles.y, transform.eulerAngles.z);
            }
            else
            {
                SetPositionInFrontOfUser();
            }
        }

        private void SetPositionInFrontOfUser()
        {
            transform.position = m_cameraTransform.position + m_cameraTransform.forward * m_spawnDistance;
            // The direction from the camera to the panel equals the camera's forward axis, so the
            // panel takes the camera's yaw and pitch and faces away from the user.
            transform.rotation = Quaternion.LookRotation(transform.position - m_cameraTransform.position);
        }

        public void OnLoadingChanged(bool isLoading)
        {
            if (!isLoading && m_openOnProjectLoad)
            {
                // This reduces to m_openForStory or an unpublished presentation: when
                // m_openForStory is false, the panel opens only if IsPresentationPublished is
                // false.
                if (m_openForStory || (!m_openForStory && !m_presentationSetupService.IsPresentationPublished))
                {
                    ChangePanelState(MenuPanelState.Open);
                }
            }
        }

        public void OnProjectClose()
        {
            if (m_closeOnProjectClose)
            {
                // Like the close button, this only asks the service, and the panel closes when the
                // event comes back.
                m_menuPanelsService.RequestPanelStateChange(m_menuPanelType, MenuPanelState.Closed);
            }
        }
    }

    public class PanelEventArgs : EventArgs
    {
        public MenuPanelType Type;
        public MenuPanelState State;
    }
}
