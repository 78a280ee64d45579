using Talneto.LanraTix.Geology.Unity.Viewer;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTixHead.Systems.UIControls.Panels.HandMenu.New.Scripts
{
    public class MeasurementToolButton : ShowOnProjectModelButton
    {
        private IRayTipToolsService m_rayTipService;

        [Inject]
        private void Construct(IRayTipToolsService rayTipToolsService)
        {
            m_rayTipService = rayTipToolsService;
        }

        protected override void Awake()
        {
            base.Awake();
            m_rayTipService.OnDisplayToolChanged += OnDisplayToolChanged;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_rayTipService.OnDisplayToolChanged -= OnDisplayToolChanged;
        }

        private void OnDisplayToolChanged(object sender, DisplayToolEventArgs e)
        {
            // Any other display tool, including None, shows this button as off.
            m_toggleButtonHelper.SetToggle(e.DisplayTool == DisplayTool.Measure);
        }

        protected override void OnToggleClick()
        {
            // Clicking while Measure is active returns the tool to None; from any other tool it
            // switches to Measure.
            m_rayTipService.Tool = m_rayTipService.Tool == DisplayTool.Measure
                ? DisplayTool.None
                : DisplayTool.Measure;
        }
    }
}
