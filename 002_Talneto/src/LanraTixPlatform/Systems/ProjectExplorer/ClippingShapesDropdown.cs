/*
 * Shows the values of ClippingShapeType as dropdown options and keeps them in two-way sync with
 * the clipping tool service. A user pick is sent to the service as a shape. A ClippingShapeChanged
 * event from the service changes only the displayed option, so no pick is sent back to the
 * service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talneto.LanraTix.Geology.Unity.Services;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTixPlatform.UIAssets.Scripts;
using Zenject;

namespace Talneto.LanraTixPlatform.Systems.ProjectExplorer
{
    public class ClippingShapesDropdown : DropdownBase
    {
        IClippingToolService m_clippingToolService;

        [Inject]
        private void Construct(IClippingToolService clippingToolService)
        {
            m_clippingToolService = clippingToolService;
        }

        protected override void Awake()
        {
            base.Awake();
            m_clippingToolService.ClippingShapeChanged += OnClippingShapeChanged;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_clippingToolService.ClippingShapeChanged -= OnClippingShapeChanged;
        }

        protected override List<string> GetDropdownNames()
        {
            return Enum.GetNames(typeof(ClippingShapeType)).ToList();
        }

        protected override void OnDropdownChanged(int value, string name)
        {
            // The index is cast straight to the enum, so this relies on the enum values running 0,
            // 1, 2 in the same order that Enum.GetNames lists them. For example, option 1 becomes
            // the shape whose value is 1.
            m_clippingToolService.SetAndSyncClippingShape((ClippingShapeType)value, true);
        }

        private void OnClippingShapeChanged(ClippingShapeEventArgs clippingShapeEventArgs)
        {
            // Selects the option by its enum name and without notifying, so echoing the service's
            // change does not run OnDropdownChanged and send the same shape back.
            SetValueWithoutNotify(clippingShapeEventArgs.ClippingShapeType.ToString());
        }
    }
}
