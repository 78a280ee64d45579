/*
 * Creates an inspector dropdown whose entries are the color sets known to the color set service,
 * each shown with a sprite made from its texture. Create resolves the service, clones the
 * dropdown-with-image prefab, fills the dropdown from GetDropDownItems and binds it to a string
 * property of the view model. GetDropDownItems reads the service field, so that field must be set
 * before it runs.
 */
using System.Collections.Generic;
using UnityEngine;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.AR.UIControl.ProjectPanels;
using Talneto.LanraTix.Platform.AR.UIControl.ProjectPanels.ConfigHelpers;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Inspector;
using Talneto.LanraTix.Platform.Unity.UIControl;

namespace Talneto.LanraTix.Platform.AR.UIControl.Properties
{
    /// <summary>
    /// The ARInspectorItemPropertyColorSetFactory create a dropdown for Color sets for the inspector
    /// </summary>
    public class ARInspectorItemPropertyColorSetFactory : IInspectorItemPropertyColorSetFactory
    {
        /// <summary>
        /// Resolved once when the factory is constructed and looked up again at the start of every
        /// Create.
        /// </summary>
        private IColorSetService m_colorSetService = ServiceContainer.Instance.GetService<IColorSetService>();

        /// <inheritdoc cref="IInspectorItemFactoryBase{TUiItemViewModel, TUiItemFactoryDto}.Create"/>
        public GameObject Create(IItemViewModel itemViewModel, UiDropDownItemFactoryDto inspectorItemFactoryDto)
        {
            m_colorSetService = ServiceContainer.Instance.GetService<IColorSetService>();
            var item = Object.Instantiate(
                Resources.Load("Prefabs\\UIControls\\ARInspectorDropdownWithImageAsset")) as GameObject;
            // GetDropDownItems runs twice, once for the DTO and once for the helper, so each run
            // creates its own set of sprites from the same textures.
            inspectorItemFactoryDto.Items = GetDropDownItems();
            var inspectorDropdownItemConfigHelper = item.GetComponent<ARInspectorDropdownItemConfigHelper>();
            // The service's IsColorSetNameMatch method is handed to the helper as its match
            // callback.
            inspectorDropdownItemConfigHelper.Init(GetDropDownItems(), m_colorSetService.IsColorSetNameMatch);
            // The view model is cast to IPropertyItemViewModel, so an item that does not implement
            // it throws InvalidCastException here.
            inspectorDropdownItemConfigHelper.UiConnection = new PropertyViewModelConnection<string>(
                (IPropertyItemViewModel) itemViewModel, inspectorItemFactoryDto.ItemLabel, 
                inspectorItemFactoryDto.Property);
            return item;
        }

        /// <summary>
        /// Builds one entry per key of the texture dictionary, in the dictionary's enumeration
        /// order; an empty dictionary yields an empty list.
        /// </summary>
        private IEnumerable<DropDownItemDto> GetDropDownItems()
        {
            var items = new List<DropDownItemDto>();
            Dictionary<string, Texture2D> colorSetTextures = m_colorSetService.GetColorSetTextures();

            foreach (var key in colorSetTextures.Keys)
            {
                Texture2D texture2D = colorSetTextures[key];
                // The sprite covers the whole texture with its pivot at the centre, e.g. a 256 by
                // 16 texture gives Rect(0, 0, 256, 16) and pivot (0.5, 0.5).
                Sprite colorSetSprite = Sprite.Create(texture2D,
                    new Rect(0f, 0f, texture2D.width, texture2D.height),
                    new Vector2(0.5f, 0.5f));
                items.Add(new DropDownItemDto(key, colorSetSprite));
            }
            return items;
        }
    }
}
