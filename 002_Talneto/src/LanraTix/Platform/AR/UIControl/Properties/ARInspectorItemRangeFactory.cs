/*
 * Creates a range inspector control for any item view model by cloning the range prefab and
 * binding its MRTKModelConnectionVector2ColorSet component through a RangeItemViewModelConnection.
 * The connection is built from the label, the range property, the color set property and the
 * InvertRange flag taken from the DTO.
 */
using UnityEngine;
using Talneto.LanraTix.Platform.AR.UIControl.ProjectPanels;
using Talneto.LanraTix.Platform.AR.UIControl.ProjectPanels.Helpers;
using Talneto.LanraTix.Platform.MRTK.UIControl.ProjectPanels.Helpers;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Inspector;
using Talneto.LanraTix.Platform.Unity.UIControl;
using Talneto.LanraTix.Platform.Unity.Utils;

namespace Talneto.LanraTix.Platform.AR.UIControl.Properties
{
    /// <summary>
    /// Factory responsible for creating a ARInspectorItemRangeFactory control
    /// </summary>
    public class ARInspectorItemRangeFactory : IInspectorItemRangeFactory
    {
        /// <inheritdoc cref="IInspectorItemFactoryBase{TUiItemViewModel, TUiItemFactoryDto}.Create"/>
        public GameObject Create(IItemViewModel itemViewModel, UiItemPropertyRangeFactoryDto uiItemFactoryDto)
        {
            var item = Object.Instantiate(
                Resources.Load("Prefabs\\UIControls\\ARInspectorPropertyRangeAsset")) as GameObject;

            var connection = item.GetComponent<MRTKModelConnectionVector2ColorSet>();
            // MRTKModelConnectionVector2ColorSet unfortunately doesn't itself describe the connection.
            if (connection == null)
            {
                // Logs through DebugTools rather than Debug; as in the property range factory, the
                // unbound clone is still returned.
                DebugTools.LogError($"Property range inspector needs a {typeof(MRTKModelConnectionVector2ColorSet)}");
                return item;
            }

            // Unlike the property range factory, this one accepts a plain IItemViewModel and also
            // passes InvertRange into the connection.
            connection.UiConnection = new RangeItemViewModelConnection(itemViewModel, uiItemFactoryDto.ItemLabel,
                uiItemFactoryDto.Property, uiItemFactoryDto.ColorSetProperty, uiItemFactoryDto.InvertRange);

            return item;
        }
    }
}
