/*
 * Creates a read-only inspector label whose text is the current string value of the item's
 * property, read through ViewModelPropertyController.
 */
using Talneto.LanraTix.Platform.AR.UIControl.ProjectPanels;
using Talneto.LanraTix.Platform.AR.UIControl.ProjectPanels.ConfigHelpers;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Inspector;
using Talneto.LanraTix.Platform.Unity.UIControl;
using UnityEngine;

namespace Talneto.LanraTix.Platform.AR.UIControl.Properties
{
    /// <summary>
    /// The ARInspectorItemStringFactory create a label for the inspector
    /// </summary>
    public class ARInspectorItemStringFactory : IInspectorItemStringFactory
	{
        /// <inheritdoc cref="IInspectorItemFactoryBase{TUiItemViewModel, TUiItemFactoryDto}.Create"/>
        public GameObject Create(IItemViewModel itemViewModel, UiItemFactoryDto inspectorItemFactoryDto)
        {
            var item = Object.Instantiate(Resources.Load("Prefabs\\UIControls\\ARInspectorLabelAsset")) as GameObject;
            var inspectorLabelItemConfigHelper 
                = item.GetComponent<ARInspectorLabelItemConfigHelper>();
            // The value is read once at creation time and no connection is set, so later changes
            // to the property do not reach this label.
            inspectorLabelItemConfigHelper.Text 
                = ViewModelPropertyController.GetValue<string>(itemViewModel, inspectorItemFactoryDto.Property);
            return item;
        }
	}
}
