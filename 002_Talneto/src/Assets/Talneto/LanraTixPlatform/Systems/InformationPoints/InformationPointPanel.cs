/*
 * Drives the floating content panel of an information point. It shows a title with the depth when
 * one is set, the point's text, and its attached content as buttons grouped under one expandable
 * divider per group name, refreshing each part when the point raises its change events. Starting a
 * manipulation detaches the mediator to the scene root, shows a return button and registers with
 * the project close service. The return button, or disabling the panel, reparents it, tweens it
 * back and unregisters. Project close or destruction of the point's messages object destroys the
 * panel.
 */
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Cloud.Projects;
using Talneto.LanraTixPlatform.Platform.MRTK.UIControl.Animations;
using Talneto.LanraTixPlatform.Systems.ObjectManipulation;
using DG.Tweening;
using Talneto.LanraTix.Platform.Unity.Extensions;
using Talneto.LanraTix.Platform.Unity.InformationPoints;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Utils;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Talneto.LanraTixPlatform.UIAssets.Scripts;

namespace Assets.Talneto.LanraTixPlatform.Systems.InformationPoints
{
    public class InformationPointPanel : MonoBehaviour, IProjectCloseHandler
    {
        [SerializeField]
        private InformationPointBehaviour m_informationPointBehaviour;
        [SerializeField]
        private MonoBehaviourMessages m_informationPointBehaviourMessages;
        [SerializeField]
        private Button m_closeButton;
        [SerializeField]
        private Button m_returnButton;
        [SerializeField]
        private ShowCanvasGroupOnHoverOrSelect m_hoverOrSelect;
        [SerializeField]
        private TMP_Text m_titleText;
        [SerializeField]
        private TMP_Text m_contentText;
        [SerializeField]
        private TMP_Text m_contentTitleText;
        [SerializeField]
        private ManipulationMediator m_manipulationMediator;
        [SerializeField]
        private Transform m_iconParent;
        [SerializeField]
        private RectTransform m_contentParent;
        /// <summary>
        /// Grid settings per divider: groups whose name contains "image" use the image cell size
        /// and column count, all others the text ones.
        /// </summary>
        [SerializeField]
        private Vector2Int m_cellSizeDefaultImage = new Vector2Int(180, 100);
        [SerializeField]
        private Vector2Int m_cellSizeDefaultText = new Vector2Int(500, 30);
        [SerializeField]
        private int m_columnCountImage = 3;
        [SerializeField]
        private int m_columnCountText = 1;
        private IUnitSystemService m_unitSystemService;
        private IProjectContentService m_projectContentService;
        private IProjectLoadAndCloseEventsService m_projectLoadAndCloseEventsService;
        private ExpandableDivider.Factory m_dividerFactory;
        private ContentButton.Factory m_contentButtonFactory;
        public int ProjectCloseCallbackIndex => 0;
        /// <summary>
        /// Parent recorded in Awake before any manipulation detaches the mediator; ReturnPanel
        /// reattaches to it.
        /// </summary>
        private Transform m_originalParent;
        private Sequence m_returnButtonSequence;
        private RectTransform m_contentParentParent;
        /// <summary>
        /// Maps group name to divider; rebuilt from scratch on every content change.
        /// </summary>
        private Dictionary<string, ExpandableDivider> m_subCatagories = new Dictionary<string, ExpandableDivider>();

        /// <summary>
        /// Awake already uses m_unitSystemService, so injection must run before it.
        /// </summary>
        [Inject]
        void Construct(IUnitSystemService unitSystemService, IProjectContentService projectContentService, IProjectLoadAndCloseEventsService projectLoadAndCloseEventsService, ExpandableDivider.Factory dividerFactory, ContentButton.Factory contentButtonFactory)
        {
            m_unitSystemService = unitSystemService;
            m_projectContentService = projectContentService;
            m_projectLoadAndCloseEventsService = projectLoadAndCloseEventsService;
            m_dividerFactory = dividerFactory;
            m_contentButtonFactory = contentButtonFactory;
        }

        private void Awake()
        {
            m_originalParent = m_manipulationMediator.transform.parent;
            m_returnButton.gameObject.SetActive(false);
            m_contentParent.DestroyChildren();

            m_informationPointBehaviour.MdChanged += SetMdText;
            m_informationPointBehaviour.TextContentChanged += SetText;
            m_informationPointBehaviour.ContentReferencesChanged += ContentReferencesChanged;
            m_unitSystemService.UnitSystemChanged += OnUnitSystemChanged;
            m_manipulationMediator.ObjectManipulationStarted += OnManipulationStarted;
            m_closeButton.onClick.AddListener(OnCloseButtonClicked);
            m_returnButton.onClick.AddListener(OnReturnButtonClicked);
            m_informationPointBehaviourMessages._OnDestroy += OnParentDestroyed;
            // Applies the current values once, since the subscriptions only catch later changes.
            SetMdText(m_informationPointBehaviour.Md);
            SetText(m_informationPointBehaviour.TextContent);
            m_contentParentParent = m_contentParent.transform.parent.GetComponent<RectTransform>();
            m_contentTitleText.gameObject.SetActive(false);
        }

        private void Update()
        {
            // While docked (return button hidden) the panel sits beside the icon, offset 45 units
            // scaled by the icon's x scale. For example, scale 2 gives x = 90 with y and z zero.
            if (!m_returnButton.gameObject.activeSelf)
            {
                float xOffset = 45f * m_iconParent.transform.localScale.x;
                transform.transform.localPosition = new Vector3(xOffset, 0);
            }
            // Caps the viewport height at 400: content 650 tall gives 400, content 120 tall gives
            // 120. The height is only rewritten when it differs.
            float parentHeight = m_contentParent.sizeDelta.y < 400 ? m_contentParent.sizeDelta.y : 400;
            if (m_contentParentParent.sizeDelta.y != parentHeight)
            {
                m_contentParent.transform.parent.GetComponent<RectTransform>().SetHeight(parentHeight);
            }
        }

        private void OnDisable()
        {
            // A duration of 0 returns the panel without a visible slide, and also unregisters it.
            ReturnPanel(0);
        }

        /// <summary>
        /// Undoes every subscription made in Awake, so events raised after destruction no longer
        /// reach this panel.
        /// </summary>
        private void OnDestroy()
        {
            m_informationPointBehaviour.MdChanged -= SetMdText;
            m_informationPointBehaviour.TextContentChanged -= SetText;
            m_informationPointBehaviour.ContentReferencesChanged -= ContentReferencesChanged;
            m_unitSystemService.UnitSystemChanged -= OnUnitSystemChanged;
            m_manipulationMediator.ObjectManipulationStarted -= OnManipulationStarted;
            m_closeButton.onClick.RemoveListener(OnCloseButtonClicked);
            m_returnButton.onClick.RemoveListener(OnReturnButtonClicked);
            m_informationPointBehaviourMessages._OnDestroy -= OnParentDestroyed;
        }

        private void OnUnitSystemChanged(object sender, UnitSystemEventArgs e)
        {
            // Redraws the title so the depth appears in the newly selected units.
            SetMdText(m_informationPointBehaviour.Md);
        }

        private void SetMdText(float md)
        {
            string title = "Content";
            // Depths under 0.01 in magnitude show just "Content". For example, md 0.004 gives
            // "Content", while md 12.5 gives "Content - MD = " followed by the unit service's
            // display string.
            if (Mathf.Abs(md) >= 0.01f) {
                title += " - MD = " + m_unitSystemService.ToDisplayString(md, global::Talneto.LanraTix.Platform.Core.PropertyTemplates.JewelPropertyTemplate.Depth.Name, 1000);
            }
            m_titleText.text = title;
        }

        private void SetText(string text)
        {
            m_contentText.text = text;
        }

        private void ContentReferencesChanged(List<IContentItemReference> list)
        {
            // Clears every existing divider and its buttons before rebuilding from the new list.
            foreach (var subCatagory in m_subCatagories.Values)
            {
                foreach (Transform child in subCatagory.ContentParent)
                {
                    Destroy(child.gameObject);
                }
                Destroy(subCatagory.gameObject);
            }
            m_subCatagories.Clear();

            foreach (var contentRef in list)
            {
                var attachment = m_projectContentService.GetAttachmentModelFromRepoSource(contentRef.ContentID);
                // The first reference of each group name creates its divider. Later references of
                // the same group reuse it, keeping list order within each group.
                string groupName = CloudPostItem.GetGroupName(attachment);
                if (!m_subCatagories.ContainsKey(groupName))
                {
                    var divider = m_dividerFactory.Create();
                    divider.transform.SetParent(m_contentParent, false);
                    m_subCatagories.Add(groupName, divider);
                    divider.SetTitle(groupName);
                    var grid = divider.ContentParent.GetComponent<GridLayoutGroup>();
                    // ToLower makes the match case-insensitive, so "Images" also gets the image
                    // grid, by default 3 columns of 180 by 100.
                    bool isImage = groupName.ToLower().Contains("image");
                    grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
                    grid.constraintCount = isImage ? m_columnCountImage : m_columnCountText;
                    grid.cellSize = isImage ? m_cellSizeDefaultImage : m_cellSizeDefaultText;
                }

                // Always found here, since the block above adds any missing group.
                if (m_subCatagories.TryGetValue(groupName, out var panel))
                {
                    var button = m_contentButtonFactory.Create();
                    button.transform.SetParent(panel.ContentParent, false);
                    button.SetContent(attachment);
                }
            }
            // An empty list leaves no dividers and hides the content heading.
            m_contentTitleText.gameObject.SetActive(list.Count > 0);
        }

        private void OnCloseButtonClicked()
        {
            // Only hides the visuals; the panel is not moved back or destroyed.
            m_hoverOrSelect.ForceHideVisuals();
        }

        private void OnManipulationStarted()
        {
            var prevPosition = m_manipulationMediator.transform.position;
            // Detaching the mediator to the scene root lets it move freely instead of following
            // the icon; its world position is restored after the reparent.
            m_manipulationMediator.transform.parent = null;
            m_manipulationMediator.transform.position = prevPosition;
            m_returnButton.gameObject.SetActive(true);
            m_hoverOrSelect.SetToggle(true);
            // Registered only while detached; ReturnPanel unregisters it.
            m_projectLoadAndCloseEventsService.Register(this);
        }

        private void OnReturnButtonClicked()
        {
            ReturnPanel(0.3f);
        }

        private void ReturnPanel(float duration)
        {
            m_returnButtonSequence = DOTween.Sequence();
            // Keeping the world pose on reparent lets the tweens slide it from where it floats to
            // the local origin with identity rotation and unit scale. All three tweens start
            // together at time 0.
            m_manipulationMediator.transform.SetParent(m_originalParent, true);
            m_returnButton.gameObject.SetActive(false);
            m_returnButtonSequence
                .Append(m_manipulationMediator.transform.DOLocalMove(Vector3.zero, duration))
                .Insert(0, m_manipulationMediator.transform.DOLocalRotateQuaternion(Quaternion.identity, duration))
                .Insert(0, m_manipulationMediator.transform.DOScale(Vector3.one, duration));
            m_projectLoadAndCloseEventsService.UnRegister(this);
        }

        public void OnProjectClose()
        {
            Destroy(this.gameObject);
        }

        /// <summary>
        /// Destruction of the point's messages object tears the panel down the same way as a
        /// project close.
        /// </summary>
        private void OnParentDestroyed() => OnProjectClose();
    }
}
