/*
 * Creates an inspector dropdown listing the names of a property item's properties and binds the
 * selection to a string value of the view model. GetDropDownItems turns each property of the view
 * model into an entry with no image, and Create hands that list to the dropdown helper before
 * setting its connection.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.AR.UIControl.ProjectPanels;
using Talneto.LanraTix.Platform.AR.UIControl.ProjectPanels.ConfigHelpers;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Inspector;
using Talneto.LanraTix.Platform.Unity.UIControl;

namespace Talneto.LanraTix.Platform.AR.UIControl.Properties
{
    /// <summary>
    /// Factory responsible for creating a ARInspectorItemPropertyNameFactory control
    /// </summary>
    public class ARInspectorItemPropertyNameFactory : IInspectorItemPropertyNameFactory
    {
        /// <inheritdoc cref="IInspectorItemFactoryBase{TUiItemViewModel, TUiItemFactoryDto}.Create"/>
        public GameObject Create(IPropertyItemViewModel itemViewModel, UiDropDownItemFactoryDto inspectorItemFactoryDto)
        {
            GameObject item = Object.Instantiate(
                Resources.Load("Prefabs\\UIControls\\ARInspectorDropdownAsset")) as GameObject;
            var inspectorDropdownItemConfigHelper = item.GetComponent<ARInspectorDropdownItemConfigHelper>();
            // No match callback is given, unlike the color set dropdown, which passes one.
            inspectorDropdownItemConfigHelper.Init(GetDropDownItems(itemViewModel), null);
            // Although the view model is a property item, the binding uses
            // ItemViewModelConnection.
            inspectorDropdownItemConfigHelper.UiConnection = new ItemViewModelConnection<string>(
                itemViewModel, inspectorItemFactoryDto.ItemLabel, inspectorItemFactoryDto.Property);
            return item;
        }

        private IEnumerable<DropDownItemDto> GetDropDownItems(IPropertyItemViewModel itemViewModel)
        {
            var items = new List<DropDownItemDto>();
            // One entry per property, in the order Properties yields them; duplicate names stay as
            // separate entries, and an empty collection gives an empty dropdown.
            items.AddRange(itemViewModel.Properties.Select(
                (IPropertyViewModel property) => new DropDownItemDto(property.Name, null)));
            return items;
        }
    }
}
