/*
 * Binds the tools panel's toggles, dropdown and buttons to the ray-tip tool, legend, clipping and
 * well-core-table services in both directions. UI events call the services, and service events
 * update the UI through the WithoutNotify setters wherever a notify would call back into the
 * service. Awake subscribes, fills the clipping dropdown from the ClippingShapeType names and
 * copies the current service state into the controls. Start builds the tooltip/measurement pair
 * that SetTool keeps mutually exclusive. OnDestroy undoes the subscriptions. The core table
 * controls are enabled only when the repository reports core data, which is checked on Awake and
 * on each project load.
 */
using Talneto.LanraTix.Geology.MRTK.Tools;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.AR.UIControl.ProjectPanels;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Talneto.LanraTix.Geology.Unity.Services;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;

namespace Talneto.LanraTix.Geology.AR.Controls
{
    public class ARToolsPanel : ARPanelBase, IProjectLoadHandler, IProjectHandler
    {
        public int ProjectLoadCallbackIndex { get; }

        [SerializeField] public Toggle TooltipToggle;
        [SerializeField] public Toggle MeasurementToggle;
        [SerializeField] public Toggle WellCoreTableToggle;
        [SerializeField] public Button WellCoreTablePanelButton;
        [SerializeField] public Toggle LegendToggle;
        [SerializeField] public TMP_Dropdown ClippingShapeDropdown;
        [SerializeField] public Toggle ClippingSideToggle;
        [SerializeField] public GameObject TableSettingsPanel;

        /// <summary>
        /// Tooltip and measurement toggles that act as a radio pair; null until Start runs.
        /// </summary>
        private Toggle[] m_buttons;

        private IClippingToolService m_clippingToolService;
        private ILegendService m_legendService;
        private IToolService m_toolService;
        private IProjectLoadAndCloseEventsService m_projectLoadAndCloseService;

        /// <summary>
        /// Holds the active DisplayTool, which SetTool sets to None when a tool is switched off.
        /// </summary>
        private IRayTipToolsService m_rayService;

        [Inject]
        private void Construct(IProjectLoadAndCloseEventsService projectLoadAndCloseService,
            IRayTipToolsService rayTipToolsService,
            IClippingToolService clippingToolService,
            ILegendService legendService,
            IToolService toolService)
        {
            m_projectLoadAndCloseService = projectLoadAndCloseService;
            m_rayService = rayTipToolsService;
            m_clippingToolService = clippingToolService;
            m_legendService = legendService;
            m_toolService = toolService;
        }

        private void Awake()
        {
            ClippingShapeDropdown.ClearOptions();
            // Enum.GetNames returns the names ordered by value, so option index i holds the i-th
            // name; ChangeClipTool casts that index back to the enum.
            ClippingShapeDropdown.AddOptions(System.Enum.GetNames(typeof(ClippingShapeType)).Select(x => new TMP_Dropdown.OptionData() { text = x }).ToList());
            // The subscriptions come before the current state is read below, so a change raised in
            // between still reaches the panel.
            m_toolService.ToolChanged += OnToolChanged;
            m_clippingToolService.ClippingShapeChanged += SetDropdown;
            m_clippingToolService.ClippingSideChanged += SetToggle;
            m_legendService.OnLegendVisible+= LegendServiceVisible;
            // In case the service was already visible
            if (m_legendService.LegendVisible)
            {
                LegendServiceVisible(true);
            }
            RegisterButtons();
            // Registering makes the service call OnProjectLoad, which rechecks whether the core
            // table can be used.
            m_projectLoadAndCloseService.Register(this);
            SetCoreTableButton();
            SetToggle(m_clippingToolService.ClippingSide);
            SetDropdown(new ClippingShapeEventArgs() { ClippingShapeType = m_clippingToolService.ClippingShape });
            // The listener from RegisterButtons is already attached, and a Unity Toggle fires only
            // when its value changes, so a differing state here reaches OnCoreTableToggleChanged.
            WellCoreTableToggle.isOn = m_toolService.GetToolState(typeof(WellCoreTableTool));
        }
        public void Start()
        {
            //we do this in start because of racing conditions with zenject
            m_buttons = new Toggle[] { TooltipToggle, MeasurementToggle };
            // m_buttons must be set before this call, because the isOn change fires ToggleToolTip
            // or ToggleMeasureTool, which sets the same tool again and clears the other toggle.
            SetButtonStates(m_rayService.Tool);
        }

        private void OnDestroy()
        {
            m_toolService.ToolChanged -= OnToolChanged;
            m_clippingToolService.ClippingShapeChanged -= SetDropdown;
            m_clippingToolService.ClippingSideChanged -= SetToggle;
            m_legendService.OnLegendVisible-= LegendServiceVisible;
            UnregisterButtons();
            m_projectLoadAndCloseService.UnRegister(this);
        }
        public void OnProjectLoad()
        {
            SetCoreTableButton();
        }
        /// <summary>
        /// async void: the lines after the await run once the repository answers, which can be
        /// after Awake has returned.
        /// </summary>
        private async void SetCoreTableButton()
        {
	        var coreExistsInProject = await Platform.Core.Services.ServiceContainer.Instance
		        .GetService<IRepositoryItemExistCheckerService>().CoreExistInProject();
			if (coreExistsInProject == false)
			{
				// The table toggle and its settings button are enabled or disabled together, and
				// the toggle's label is greyed by hand with the disabled colour.
				WellCoreTablePanelButton.interactable = WellCoreTableToggle.interactable = false;
				WellCoreTableToggle.GetComponentInChildren<Text>().color = WellCoreTableToggle.colors.disabledColor;
			}
			else
			{
				WellCoreTablePanelButton.interactable = WellCoreTableToggle.interactable = true;
			}
        }
        private void LegendServiceVisible(bool visible)
        {
            // Set without notify, so ToggleLegend does not run and flip the service back.
            LegendToggle.SetIsOnWithoutNotify(visible);
        }

        /// <summary>
        ///   Sets isOn to on depending upon the ToolType</summary>
        private void SetButtonStates(DisplayTool tool)
        {
            // DisplayTool.None and any other value leave both toggles as they are.
            if (tool == DisplayTool.ToolTip)
            {
                TooltipToggle.isOn = true;
            }

            if (tool == DisplayTool.Measure)
            {
                MeasurementToggle.isOn = true;
            }
        }
        private void RegisterButtons()
        {
            // The lambdas drop the bool because the handlers read isOn from the toggle themselves.
            TooltipToggle.onValueChanged.AddListener(x => ToggleToolTip());
            MeasurementToggle.onValueChanged.AddListener(x => ToggleMeasureTool());
            WellCoreTablePanelButton.onClick.AddListener(OnTableToSettingsToggled);
            LegendToggle.onValueChanged.AddListener(x => ToggleLegend());
            ClippingShapeDropdown.onValueChanged.AddListener(ChangeClipTool);
            ClippingSideToggle.onValueChanged.AddListener(ToggleClipSide);
            WellCoreTableToggle.onValueChanged.AddListener(OnCoreTableToggleChanged);
        }

        private void UnregisterButtons()
		{
			TooltipToggle.onValueChanged.RemoveAllListeners();
			MeasurementToggle.onValueChanged.RemoveAllListeners();
            WellCoreTablePanelButton.onClick.RemoveAllListeners();
            LegendToggle.onValueChanged.RemoveAllListeners();
            ClippingShapeDropdown.onValueChanged.RemoveAllListeners();
            ClippingSideToggle.onValueChanged.RemoveAllListeners();
            WellCoreTableToggle.onValueChanged.RemoveAllListeners();
        }

        public void OnTableToSettingsToggled()
        {
            // Each click flips the settings panel between shown and hidden.
            TableSettingsPanel.SetActive(!TableSettingsPanel.activeSelf);
        }

        public void ToggleToolTip()
        {
            OnToolButtonToggled(TooltipToggle, DisplayTool.ToolTip);
        }

        public void ToggleMeasureTool()
        {
            OnToolButtonToggled(MeasurementToggle, DisplayTool.Measure);
        }

        public void ToggleLegend()
        {
            // Flips the service; the toggle is updated back only through the service's
            // OnLegendVisible event.
            m_legendService.LegendVisible = !m_legendService.LegendVisible;
        }

        /// <summary>
        /// Changes the currently selected clip tool
        /// </summary>
        public void ChangeClipTool(int tool)
        {
            // The cast maps the dropdown index to the enum only when its values run from zero
            // without gaps, matching the option order built in Awake.
            m_clippingToolService.SetAndSyncClippingShape((ClippingShapeType)tool, true);
        }

        /// <summary>
        /// Changes the side of the clip tool that is clipped
        /// </summary>
        public void ToggleClipSide(bool side)
        {
            m_clippingToolService.SetAndSyncClippingSide(side);
        }

        /// <summary>
        /// Example: with measurement on, switching tooltip on calls DisableButtons, which turns
        /// measurement off; its listener runs SetTool with false and sets the tool to None, and
        /// then the last line here sets it to ToolTip.
        /// </summary>
        private void SetTool(Toggle button, DisplayTool newTool, bool state)
        {
            if (state == false)
            {
                // Turning any tool off sets None, whichever tool was active.
                m_rayService.Tool = DisplayTool.None;
            }
            else
            {
                DisableButtons(button);

                // Setting isOn only when it is false avoids firing the listener again for a toggle
                // that is already on.
                if (button.isOn == false)
                {
                    button.isOn = true;
                }

                // This must follow DisableButtons, whose off callbacks set the tool to None.
                m_rayService.Tool = newTool;
            }
        }

        /// <summary>
        ///   Called when the toggle group a tool tool button is or measure tool button is toggled</summary>
        private void OnToolButtonToggled(Toggle button, DisplayTool newTool)
        {
            SetTool(button, newTool, button.isOn);
        }

        private void DisableButtons(Toggle button)
        {
            if (button == null) return;
            // Before Start fills m_buttons, nothing else is switched off.
            if (m_buttons == null) return;
            foreach (var b in m_buttons)
            {
                if (b == null) continue;
                if (b != button)
                {
                    b.isOn = false;
                }
            }
        }

        private void SetToggle(bool e)
        {
            ClippingSideToggle.SetIsOnWithoutNotify(e);
        }

        private void SetDropdown(ClippingShapeEventArgs clippingShapeEventArgs)
        {
            // FindIndex gives -1 when no option text equals the shape name.
            int index = ClippingShapeDropdown.options.FindIndex(i => i.text.Equals(clippingShapeEventArgs.ClippingShapeType.ToString()));
            ClippingShapeDropdown.SetValueWithoutNotify(index);
        }

        private void OnCoreTableToggleChanged(bool toggleChanged)
        {
            m_toolService.ToggleTool<WellCoreTableTool>(toggleChanged);
        }

        private void OnToolChanged(object sender, ToolEventArgs e)
        {
            // Events for other tools are ignored; the isOn setter fires OnCoreTableToggleChanged
            // only when the value actually changes, so the echo back to the tool service happens
            // only on a real change.
            if (e.ToolToActivate == typeof(WellCoreTableTool))
            {
                WellCoreTableToggle.isOn = e.State;
            }
        }
    }
}
