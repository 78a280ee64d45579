/*
 * Drives the floating panel of one information point. It shows a label parsed from a
 * <label>…</label> tag in the point's text, the remaining text in an input field, a title, and a
 * measured-depth line formatted in the current unit system. It reads from and listens to an
 * InformationPointBehaviour, reformatting whenever the text, depth or content references change.
 * Edits in the input field are written back to that behaviour only when this client owns the text.
 * Awake hides the panel and subscribes, Start fills it, and OnDestroy unsubscribes. Once the
 * behaviour has a parent, the panel's mesh renderers are registered for clipping unless that
 * parent is a well core item.
 */
using Talneto.LanraTix.Platform.Core.PropertyTemplates;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.MRTK.UIControl.PopUpPanels.Textures;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.InformationPoints;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Talneto.LanraTix.Geology.Core.WellCores;
using Talneto.LanraTix.Platform.Unity.Settings;
using System.Text.RegularExpressions;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTixPlatform.Systems.ObjectManipulation;
using Selectable = Talneto.LanraTix.Platform.Unity.Selection.Selectable;

namespace Talneto.LanraTix.Platform.MRTK.UIControl.InformationPoints
{
    /// <summary>
    /// Represents a single information point.
    /// </summary>
    public class InformationPointPanelMRTK : MonoBehaviour
    {
        [SerializeField]
        private Selectable m_selectable;

        public InformationPointBehaviour infoPointBehaviour;

        public float MinAROpenTimeAfterClickingText = 1f;

        [Header("Panel sizes")]
        public Vector2 NoContentSize;
        public Vector2 FullContentSize;

        [SerializeField] private TextMeshProUGUI m_labelText;
        [SerializeField] private TextMeshProUGUI m_titleText;
        [SerializeField] private TextMeshProUGUI m_MdText;

        [SerializeField] private TMP_InputField m_textPanel;
        [SerializeField] private ContentSizeFitter m_textFitter;

        [SerializeField] private RectTransform m_uiPanelTransform;
        [SerializeField] private GameObject m_contentParent;

        /// <summary>
        /// Read every frame by UpdateHover to choose the label's scale.
        /// </summary>
        private bool m_isHovering;

        private bool m_openState;
        /// <summary>
        /// True when the point holds nothing beyond its label: the text without the label tag is
        /// blank and there are no content references.
        /// </summary>
        private bool m_isOnlyLabelContent;

        public bool IsOpen => m_openState;

        public bool IsOnlyLabelContent => m_isOnlyLabelContent;

        private IDisplayStringSettings m_displayStringSettings;
        private IDisplayService m_displayService;
        private IUnitSystemService m_unitSystemService;
        private RuntimeVariableSettings m_runtimeSettings;
        private ISelectHoverService m_selectHoverService;
        private ILanraTixInteractor m_interactor;
        
        public TMP_InputField.SelectionEvent OnTextFieldSelected { get; private set; }

        /// <summary>
        /// Occurs when the point is hovered, clicked, and released without dragging.
        /// </summary>
        public event Action OnPointClicked;

        /// <summary>
        /// Occurs when the panel starts opening.
        /// </summary>
        public event Action OnPanelStartOpen;

        #region Unity inherited methods
        private void Awake()
        {
            // The panel starts hidden and at zero scale.
            m_uiPanelTransform.gameObject.SetActive(false);
            m_uiPanelTransform.transform.localScale = Vector3.zero;

            m_displayService = ServiceContainer.Instance.GetService<IDisplayService>();
            m_displayStringSettings = ServiceContainer.Instance.GetService<IDisplayStringSettings>();
            m_unitSystemService = ServiceContainer.Instance.GetService<IUnitSystemService>();
            m_runtimeSettings = ServiceContainer.Instance.GetService<RuntimeVariableSettings>();
            m_selectHoverService = ServiceContainer.Instance.GetService<ISelectHoverService>();

            // Services are fetched before AddListeners, which needs m_unitSystemService to
            // subscribe.
            AddListeners();
        }

        private void AddListeners()
        {
            infoPointBehaviour.MdChanged += SetMdText;
            infoPointBehaviour.TextContentChanged += SetText;
            infoPointBehaviour.ContentReferencesChanged += UpdateIsOnlyLabelRefsChanged;
            m_textPanel.onValueChanged.AddListener(OnTextContentChanged);
            m_unitSystemService.UnitSystemChanged += OnUnitSystemChanged;
        }

        private void RemoveListeners()
        {
            // Each guard skips objects already gone during teardown, since Unity reports destroyed
            // components as null.
            if (m_textPanel != null)
                m_textPanel.onValueChanged.RemoveListener(OnTextContentChanged);

            if (infoPointBehaviour != null)
            {
                infoPointBehaviour.MdChanged -= SetMdText;
                infoPointBehaviour.TextContentChanged -= SetText;
                infoPointBehaviour.ContentReferencesChanged -= UpdateIsOnlyLabelRefsChanged;
            }

            if (m_unitSystemService != null)
            {
                m_unitSystemService.UnitSystemChanged -= OnUnitSystemChanged;
                // Cleared so a second call does not unsubscribe again.
                m_unitSystemService = null;
            }
        }

        private void Start()
        {
            Init();            
        }
        #endregion Unity inherited methods

        #region Private/protected methods
        private void Init()
        {
            // The input field starts read-only.
            m_textPanel.interactable = false;
            CheckMobileKeyboard();
            UpdateLabelAndText(infoPointBehaviour.TextContent);
            m_titleText.text = m_displayStringSettings.DisplayNames.InformationPointLabel;
            SetMdText(infoPointBehaviour.Md);

            // Clip registration reads the behaviour's parent, so it waits for OnParentSet when no
            // parent is set yet.
            if (infoPointBehaviour.Parent == null)
                infoPointBehaviour.OnParentSet += ContentBehaviour_OnOwnerSet;
            else
                ContentBehaviour_OnOwnerSet();
        }

        private string CleanText(string content)
        {            
            // Example: "Intro <label>Top</label> notes" yields label "Top" and returns "Intro
            // notes". With no tag, the failed match spans zero characters, so the content comes
            // back unchanged. Only null or empty content takes the early return with an empty
            // string.
            string matchLabel = GetLabel("label", content, out Group labelMatch);

            if (labelMatch == null)
            {
                //Cannot remove attachment tags in this point
                return matchLabel;
            }

            return content.Remove(labelMatch.Index, labelMatch.Length);
        }

        private void UpdateLabel(string content)
        {
            string matchLabel = GetLabel("label", content, out _);

            m_labelText.gameObject.SetActive(matchLabel.Length > 0);

            // Truncates to MaxLabelMaxCharacters and appends "..." once the preview reaches that
            // length; with a limit of 10, "Sandstone layer" becomes "Sandstone ...", and a label
            // exactly 10 long also gets the dots.
            string labelPreview = matchLabel.Substring(0, Math.Min(matchLabel.Length, infoPointBehaviour.MaxLabelMaxCharacters));

            if (labelPreview.Length >= infoPointBehaviour.MaxLabelMaxCharacters)
                labelPreview = $"{labelPreview}...";

            m_labelText.text = labelPreview;
        }

        private string GetLabel(string tagLabel, string content, out Group match)
        {
            if (string.IsNullOrEmpty(content))
            {
                match = null;
                return string.Empty;
            }

            // The greedy (.*) runs to the last closing tag on a line and does not cross line
            // breaks, so "<label>a</label> x <label>b</label>" yields "a</label> x <label>b".
            // Group 0 is the whole tagged span used for removal; group 1 is the text inside.
            Match match1 = new Regex("\\<" + tagLabel + "\\>(.*)\\</" + tagLabel + "\\>").Match(content);
            match = match1.Groups[0];
            return match1.Groups[1].ToString();
        }

        private void CheckMobileKeyboard()
        {
            if (ServiceContainer.Instance.GetService<ISettingsService>()?.GetApplicationType() == ApplicationType.ARFOUNDATION)
            {
                m_textPanel.shouldHideMobileInput = false; // This settings does not work within Jewel
                m_textPanel.shouldHideSoftKeyboard = false; // This settings does not work within Jewel
            }
        }

        private void SetMdText(float md)
        {
            // Depths within 0.01 of zero are treated as not yet set and blank the line.
            if (Mathf.Abs(md) < 0.01f) //Make sure information point has been initialized
            {
                m_MdText.text = string.Empty;
                return;
            }

            // Formatting goes through the unit system so the line follows the current depth units;
            // OnUnitSystemChanged calls this again when they change.
            var depthString = m_unitSystemService.ToDisplayString(md, JewelPropertyTemplate.Depth.Name, 1000);
            m_MdText.text = $"- MD = {depthString}";
        }

        private void ContentBehaviour_OnOwnerSet()
        {
            // Either well core component on the parent skips clip registration.
            if(infoPointBehaviour.Parent.GetComponent<WellCoreItemBehaviour>() || infoPointBehaviour.Parent.GetComponent<WellCoreTextureHelper>())
            {
                //Don't clip wellcores and depth tool
                return;
            }

            // Collects every active mesh renderer under this panel, the panel's own included.
            MeshRenderer[] meshRenderers = transform.GetComponentsInChildren<MeshRenderer>();

            Array.ForEach(meshRenderers, x => {
                m_displayService.RegisterAsClippable(x);
            });            
        }

        private void OnUnitSystemChanged(object sender, UnitSystemEventArgs e)
        {
            SetMdText(infoPointBehaviour.Md);
        }

        private void UpdateIsOnlyLabelRefsChanged(System.Collections.Generic.List<IContentItemReference> obj)
        {
            // Any reference change recomputes label and text, because IsOnlyLabelContent depends
            // on the reference count.
            UpdateLabelAndText(infoPointBehaviour.TextContent);
        }

        private void UpdateLabelAndText(string content)
        {
            var strLabelLessContent = CleanText(content);
            UpdateLabel(content);

            if (m_textPanel != null)
                m_textPanel.text = strLabelLessContent;

            // The double negative is true only when the label-less text is blank and the reference
            // count is not above zero; a null behaviour makes the count test false.
            m_isOnlyLabelContent = !(!string.IsNullOrWhiteSpace(strLabelLessContent) || infoPointBehaviour?.m_contentReferences.Count > 0);
        }

        private void OnDestroy()
        {
            RemoveListeners();
        }

        private void OnTextContentChanged(string strValue)
        {
            // Non-owners keep local edits out of the shared behaviour.
            if (!IsTextOwner())
                return;

            infoPointBehaviour.SetTextContent(strValue, true);
        }

        public bool IsTextOwner()
        {
            return infoPointBehaviour.IsTextOwner();
        }

        #endregion

        #region Public methods
        public void ShowTimelineItemsPanel()
        {
            var infoPointService = ServiceContainer.Instance.GetService<IInformationPointService>();
            infoPointService.OpenMRTKAddTimelineItemPanel(this);
        }

        /// <summary>
        /// Update the text of this info point.
        /// </summary>
        private void SetText(string text)
        {
            m_textPanel.text = text;
            // Rebuilds the layout at once so the panel's size reflects the new text within this
            // frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(m_uiPanelTransform);
            // Afterwards the field is set again, this time to the text with the label tag removed,
            // and the label is shown separately.
            UpdateLabelAndText(text);
            
        }
        #endregion Public methods

        #region Hover
        public void Update()
        {
            UpdateHover();
        }

        private void UpdateHover()
        {
            // The label scale switches between the runtime settings' hover and default sizes and
            // is set every frame.
            if (m_isHovering)
            {
                m_labelText.transform.localScale = Vector3.one * m_runtimeSettings.LabelHoverSize;
                return;
            }

            m_labelText.transform.localScale = Vector3.one * m_runtimeSettings.LabelDefaultSize;
        }

        #endregion
    }
}
