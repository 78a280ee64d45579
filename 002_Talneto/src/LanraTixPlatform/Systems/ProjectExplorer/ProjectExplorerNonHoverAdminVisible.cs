/*
 * Chooses which inspector sub-canvas is shown for the current explorer selection, and closes the
 * inspector when a project closes. Each selection sets three flags (admin group, scene object,
 * file item), and these decide whether the inspector opens and which of the admin, item or
 * file-item settings canvases is active. The component registers as a project close handler and
 * subscribes to selection changes in Awake, and removes both in OnDestroy. The expand toggle flips
 * the explorer between expanded and normal layout and mirrors the new state.
 */
using Talneto.LanraTix.Platform.Unity.ARRooms.WindowSystem;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Talneto.LanraTixPlatform.Systems.ProjectExplorer
{
    public partial class ProjectExplorerNonHoverAdminVisible : MonoBehaviour, IProjectCloseHandler
    {
        [SerializeField] private RectTransform m_inspectorCanvas;
        [SerializeField] private RectTransform m_inspectorAdminSettingsCanvas;
        [SerializeField] private RectTransform m_inspectorItemSettingsCanvas;
        [SerializeField] private RectTransform m_inspectorFileItemSettingsCanvas;
        [SerializeField] private RectTransform m_explorerScrollView;
        [SerializeField] private Vector3 m_inspectorPositionHidden;
        [SerializeField] private float m_inspectorHideDuration;
        [SerializeField] private float m_explorerExpandPositionFromRight = 80f;
        /// <summary>
        /// Right offset given to the explorer scroll view in Awake.
        /// </summary>
        [SerializeField] private int m_explorerDistanceFromRight = 15;

        [SerializeField] private ToggleButtonHelper m_expandToggle;

        /// <summary>
        /// DOTween sequences stored for the inspector and explorer animations.
        /// </summary>
        private Sequence m_inspectorSequence;
        private Sequence m_explorerExpandingSequence;

        private bool m_inspectorOpen;
        private bool m_explorerExpanded;

        private IProjectLoadAndCloseEventsService m_projectLoadAndCloseEventsService;
        private IExplorerService m_explorerService;

        /// <summary>
        /// Position of this handler in the project-close callback order.
        /// </summary>
        public int ProjectCloseCallbackIndex => 0;

        [Inject]
        private void Construct(IProjectLoadAndCloseEventsService projectLoadAndCloseEventsService, IExplorerService explorerService)
        {
            m_projectLoadAndCloseEventsService = projectLoadAndCloseEventsService;
            m_explorerService = explorerService;
        }

        private void Awake()
        {
            m_projectLoadAndCloseEventsService.Register(this);
            m_explorerScrollView.SetRight(m_explorerDistanceFromRight);
            m_explorerService.InspectorItemSelected += OnInspectorItemSelected;
            m_expandToggle.OnClick += OnExpandClick;
            
            // The expand toggle starts hidden.
            m_expandToggle.gameObject.SetActive(false);
        }

        private void Start()
        {
            // With nothing selected, the inspector canvas is switched off outright before the
            // selection handler runs.
            if (m_explorerService.SelectedInspectorItem == null)
            {
                m_inspectorCanvas.gameObject.SetActive(false);
            }

            OnInspectorItemSelected(m_explorerService.SelectedInspectorItem);
        }

        private void OnDestroy()
        {
            m_projectLoadAndCloseEventsService.UnRegister(this);
            m_explorerService.InspectorItemSelected -= OnInspectorItemSelected;
            m_expandToggle.OnClick -= OnExpandClick;
        }

        private void OnExpandClick()
        {
            // Flips the expansion first, so the toggle then shows the new m_explorerExpanded
            // value.
            ExpandExplorer(!m_explorerExpanded);
            m_expandToggle.SetToggle(m_explorerExpanded);
        }

        private void OnInspectorItemSelected(InspectorSelection inspectorSelection)
        {
            // Worked cases: an admin group opens only the admin canvas; an attachment opens the
            // file canvas; a selected scene object opens the file canvas if it has a HoloWindow
            // and the item canvas if not; a selectable wrapper with no object opens nothing, so
            // the inspector closes.
            var doOpenAdmin = inspectorSelection is InspectorAdminViewModelGroup;
            bool doOpenObject = false;
            bool doOpenFileItemSettings = inspectorSelection is InspectorAttachmentModel;
            if (inspectorSelection is InspectorAttachmentModel)
            {
                doOpenFileItemSettings = true;
            }
            
            if (inspectorSelection is InspectorSelectable selectable)
            {
                if(selectable.Selectable != null)
                {
                    doOpenObject = true;
                    // For scene objects, the presence of a HoloWindow component decides between
                    // file settings and plain item settings.
                    doOpenFileItemSettings = selectable.Selectable.TryGetComponent(out HoloWindow _);
                }
            }

            var doOpen = doOpenAdmin || doOpenObject || doOpenFileItemSettings;
      
            ToggleInspector(doOpen, false);

            m_inspectorAdminSettingsCanvas.gameObject.SetActive(doOpenAdmin);
            // The item canvas and the file canvas are mutually exclusive for scene objects.
            m_inspectorItemSettingsCanvas.gameObject.SetActive(doOpenObject && !doOpenFileItemSettings);
            // In effect the file canvas is active whenever doOpenFileItemSettings is true.
            m_inspectorFileItemSettingsCanvas.gameObject.SetActive((doOpenObject && doOpenFileItemSettings) || (doOpenFileItemSettings));
        }

        public void OnProjectClose()
        {
            // Closing a project always closes the inspector, whatever is selected.
            ToggleInspector(false, false);
        }
    }
}
