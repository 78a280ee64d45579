/*
 * Wires the view controls panel's buttons to camera and scene actions: pan mode through the 3D
 * control service, object movement through the movement service, and zoom, rotate, vertical scale
 * and transparency through the scene's ViewControls. The pan, move and transparency buttons are
 * tinted while their mode is on. EnableButtons recomputes all three after the pan, move and
 * transparency handlers and at initialization, and OnMovementServiceChange retints the move button
 * when the movement service reports a change. Initialization finds ViewControls, attaches the
 * listeners and subscribes, and OnDestroy detaches them. The move button is greyed out when the
 * project has no seismic items.
 */
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using Talneto.LanraTix.Geology.Unity.Viewer.Controls;
using Talneto.LanraTix.Platform.AR.UIControl.ProjectPanels;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Services.MovementService;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using ComponentModelPropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;

namespace Talneto.LanraTix.Geology.AR.Controls
{
    public class  ARViewControlsPanel : ARPanelBase
    {
        public Button PanButton;
        public Button MoveSeismicButton;
        public Button ZoomInButton;
        public Button ZoomOutButton;
        public Button RotateButton;
        public Button ScaleUpButton;
        public Button ScaleDownButton;
        public Button TransparencyButton;

        /// <summary>
        /// First ViewControls found in the scene at initialization; the zoom, rotate, scale and
        /// transparency actions all go through it.
        /// </summary>
        private ViewControls m_viewControls;

        [Inject]
        private IRepositoryItemExistCheckerService m_metaDataService;
		
        [Inject]
        private IControl3DService m_controlService;

        [Inject]
        private IMovementService m_movementService;

        protected override void DoInitializePanel()
        {
            // Must run before EnableButtons, which asks ViewControls for the transparency state.
            m_viewControls = FindFirstObjectByType<ViewControls>();
            RegisterButtons();
            EnableButtons();
            // async: the seismic check finishes after initialization returns.
            SetSeismicButtonState();
        }

        private void RegisterButtons()
        {
            PanButton.onClick.AddListener(OnPan);
            MoveSeismicButton.onClick.AddListener(ToggleMovementEngine);
            ZoomInButton.onClick.AddListener(ZoomIn);
            ZoomOutButton.onClick.AddListener(ZoomOut);
            RotateButton.onClick.AddListener(Rotate);
            ScaleUpButton.onClick.AddListener(ScaleVerticalUp);
            ScaleDownButton.onClick.AddListener(ScaleVerticalDown);
            TransparencyButton.onClick.AddListener(ToggleTransparancy);
            // PropertyChanged is unsubscribed in OnDestroy, like the button listeners.
            m_movementService.PropertyChanged += OnMovementServiceChange;
        }

        private void OnMovementServiceChange(object sender, ComponentModelPropertyChangedEventArgs e)
        {
            // Any property change retints the move button from the current ObjectMovement value.
            EnableButton(MoveSeismicButton, m_movementService.ObjectMovement);
        }

        private void OnDestroy()
        {
            PanButton.onClick.RemoveAllListeners();
            MoveSeismicButton.onClick.RemoveAllListeners();
            ZoomInButton.onClick.RemoveAllListeners();
            ZoomOutButton.onClick.RemoveAllListeners();
            RotateButton.onClick.RemoveAllListeners();
            ScaleUpButton.onClick.RemoveAllListeners();
            ScaleDownButton.onClick.RemoveAllListeners();
            TransparencyButton.onClick.RemoveAllListeners();
            m_movementService.PropertyChanged -= OnMovementServiceChange;
		}

        private async void SetSeismicButtonState()
        {
            var seismicExistsInProject = await m_metaDataService.ItemTypeExistsInProject<ISeismic>();
			// The button is only ever disabled here; when seismic items exist it keeps its current
			// state.
			if (seismicExistsInProject == false)
			{
                MoveSeismicButton.interactable = seismicExistsInProject;
                MoveSeismicButton.GetComponentInChildren<Text>().color = MoveSeismicButton.colors.disabledColor;
			}
        }

        public void OnPan()
        {
            // Pan toggles against None: Pan becomes None, and any other mode, including None,
            // becomes Pan.
            m_controlService.Mode = m_controlService.Mode == Control3DMode.Pan
                ? Control3DMode.None : Control3DMode.Pan;
            EnableButtons();
        }

        public void ToggleMovementEngine()
        {
            m_movementService.ObjectMovement = !m_movementService.ObjectMovement;
            EnableButtons();
        }

        public void ZoomIn()
        {
            m_viewControls.Bigger();
        }

        public void ZoomOut()
        {
            m_viewControls.Smaller();
        }

        public void Rotate()
        {
            m_viewControls.Rotate();
        }

        public void ScaleVerticalUp()
        {
            m_viewControls.ScaleUp();
        }

        public void ScaleVerticalDown()
        {
            m_viewControls.ScaleDown();
        }

        public async void ToggleTransparancy()
        {
            // Disabling the Button component blocks clicks while the toggle is awaited, so a
            // second click cannot start an overlapping toggle.
            TransparencyButton.enabled = false;
            await m_viewControls.ToggleTransparancyCollection();
            TransparencyButton.enabled = true;
            EnableButtons();
        }

        public void ToggleLighting()
        {
            m_viewControls.ToggleLighting();
        }

        private void EnableMode(Control3DMode newMode)
        {
            m_controlService.Mode = (m_controlService.Mode == newMode) ? Control3DMode.None : newMode;
        }

        private void EnableButtons()
        {
            EnableButton(PanButton, m_controlService.Mode == Control3DMode.Pan);
            EnableButton(MoveSeismicButton, m_movementService.ObjectMovement);
            EnableButton(TransparencyButton, m_viewControls.IsTransparancyCollection());
        }

        private void EnableButton(Button button, bool enabled)
        {
            var img = button.GetComponent<Image>();
            // Each of these buttons needs a child named "Text" with a Text component for the tint
            // to apply.
            var txt = button.transform.Find("Text").GetComponent<Text>();

            // Example: an active mode tints both the image and the label lightBlue, and an
            // inactive one resets both to white.
            img.color = enabled ? lightBlue : Color.white;
            txt.color = enabled ? lightBlue : Color.white;
        }
    }
}
