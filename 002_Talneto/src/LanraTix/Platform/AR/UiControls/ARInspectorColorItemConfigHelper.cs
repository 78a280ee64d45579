using System;
using Talneto.LanraTix.Geology.AR.Controls;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Commands.CommandDtos;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Extensions;
using Talneto.LanraTix.Platform.Unity.Serialization;
using Talneto.LanraTix.Platform.Unity.UIControl;
using HSVPicker;
using UnityEngine;
using UnityEngine.UI;
using Color = UnityEngine.Color;


namespace Talneto.LanraTix.Platform.AR.UiControls
{
    /// <summary>
    /// Connects one colour value to an inspector row. The row shows the label and the current
    /// colour. Clicking the label opens the shared ColorPicker of the scene's ARControlPanel, and
    /// picked colours are sent as item colour commands or to SetColorFuncOverride. A static owner
    /// makes only the last clicked row listen to the picker, and m_isUpdating stops UI refreshes
    /// from being sent back as changes.
    /// </summary>
    public class ARInspectorColorItemConfigHelper : ModelConnectionBehaviour<Color>
    {
        public Text Label;
        public Button LabelInteractable;
        public Image ActiveColor;

        public bool DisplayServiceColor;

        private bool m_isUpdating;
        private ARControlPanel m_controlPanel;
        private ColorPicker m_colorPicker;
        private ICommandBus m_commandBus;
        private IDisplayService m_displayService;
        private IIdService m_idService;
        /// <summary>
        /// Shared by every row: the row whose picker listener was added last.
        /// </summary>
        private static ARInspectorColorItemConfigHelper s_pickerOwner;

        /// <summary>
        /// When set, it receives picked colours in place of the colour command, and the item
        /// connection is never read.
        /// </summary>
        public Action<Color> SetColorFuncOverride;

        protected override void Awake()
        {
            base.Awake();

            m_controlPanel = FindFirstObjectByType<ARControlPanel>();
            m_colorPicker = m_controlPanel.ColorPickerPanel.GetComponent<ColorPicker>();
            m_commandBus = ServiceContainer.Instance.GetService<ICommandBusWithSync>();
            m_displayService = ServiceContainer.Instance.GetService<IDisplayService>();
            m_idService = ServiceContainer.Instance.GetService<IIdService>();
        }

        private void OnDisable()
        {
            Cleanup();
        }

        protected override void Cleanup()
        {
            // Hides the shared picker whichever row opened it, but removes only this row's picker
            // listener.
            m_colorPicker.gameObject.SetActive(false);
            LabelInteractable.onClick.RemoveAllListeners();
            m_colorPicker.onValueChanged.RemoveListener(OnColorPickerValueChanged);
        }

        private void OnColorPickerValueChanged(Color color)
        {
            // Changes raised while UpdateUI runs are not sent.
            if (m_isUpdating)
            {
                return;
            }

            ActiveColor.color = color;
            SetItemColor(color);
        }

        private void SetItemColor(Color color)
        {
            if (SetColorFuncOverride != null)
            {
                SetColorFuncOverride(color);
                return;
            }
            
            // The cast goes through object because UiConnection is not statically typed as
            // ItemViewModelConnection<Color>. Any other kind of connection throws
            // InvalidCastException.
            var item = ((ItemViewModelConnection<Color>)(object)UiConnection).ItemViewModel.Item;
            var command = new ItemColorCommandDto
            {
                ItemDescriptor = new ItemDescriptor(item),
                Color = color.ConvertToTalneto()
            };

            // Not awaited, so dragging the picker sends one command per change.
            m_commandBus.DispatchAsync(command);
        }

        protected override void SetUIChangedAction()
        {
            LabelInteractable.onClick.AddListener(() =>
            {
                m_colorPicker.gameObject.SetActive(true);
                if (s_pickerOwner != null)
                {
                    // Detaching the previous owner keeps picks from also recolouring the row that
                    // was clicked earlier.
                    m_colorPicker.onValueChanged.RemoveListener(s_pickerOwner.OnColorPickerValueChanged);
                }
                // Removing this row's own listener first keeps a second click on the same row from
                // adding it twice.
                m_colorPicker.onValueChanged.RemoveListener(OnColorPickerValueChanged);
                s_pickerOwner = this;
                // The colour is set before the listener is added, so a change event raised by this
                // assignment is not sent back as a command.
                m_colorPicker.CurrentColor = UiConnection.GetValue();
                m_colorPicker.onValueChanged.AddListener(OnColorPickerValueChanged);
            });
        }

        protected override void UpdateUI()
        {
            m_isUpdating = true;

            if (!EvaluateConditionActiveSelf())
            {
                // Deactivating the row runs OnDisable and Cleanup, which hides the picker. The
                // flag is reset before returning, or later picker changes would be ignored.
                gameObject.SetActive(false);
                m_isUpdating = false;
                return;
            }

            Label.text = UiConnection.Text;
            ActiveColor.color = UiConnection.GetValue();

            m_isUpdating = false;
        }
    }
}
