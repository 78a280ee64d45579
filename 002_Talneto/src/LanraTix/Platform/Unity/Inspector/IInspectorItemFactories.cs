/*
 * Declares one marker interface per kind of inspector row. Each adds nothing of its own and only
 * fixes the two type arguments of IInspectorItemFactoryBase: the view model it accepts and the
 * settings DTO it takes. Several interfaces share identical type arguments, so the interface type
 * itself is what tells the kinds apart; InspectorRegistration hands that type out through
 * GetInspectorItemFactoryType.
 */
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.UIControl;

namespace Talneto.LanraTix.Platform.Unity.Inspector
{
    // The kinds of inspector row. An app registers one factory class for each kind in its
    // inspector asset factory service; the row is built by that class's Create.
    public interface IInspectorItemBoolFactory : IInspectorItemFactoryBase<IItemViewModel, UiItemFactoryDto> { }
    /// <summary>
    /// Buttons alone take UiItemButtonDto.
    /// </summary>
    public interface IInspectorItemButtonFactory : IInspectorItemFactoryBase<IItemViewModel, UiItemButtonDto> { }
    public interface IInspectorItemColorFactory : IInspectorItemFactoryBase<IItemViewModel, UiItemFactoryDto> { }
    /// <summary>
    /// Colour set and property name rows take UiDropDownItemFactoryDto.
    /// </summary>
    public interface IInspectorItemColorSetFactory : IInspectorItemFactoryBase<IItemViewModel, UiDropDownItemFactoryDto> { }
    public interface IInspectorItemFloatFactory : IInspectorItemFactoryBase<IItemViewModel, UiItemFactoryDto> { }
    public interface IInspectorItemIntFactory : IInspectorItemFactoryBase<IItemViewModel, UiItemFactoryDto> { }
    public interface IInspectorItemLabelFactory : IInspectorItemFactoryBase<IItemViewModel, UiItemFactoryDto> { }
    public interface IInspectorItemRangeFactory : IInspectorItemFactoryBase<IItemViewModel, UiItemPropertyRangeFactoryDto> { }
    /// <summary>
    /// Plain sliders take UiSliderItemFactoryDto, while the grid and seismic visible sliders take
    /// UiDiscreteSliderItemFactoryDto.
    /// </summary>
    public interface IInspectorItemSliderFactory : IInspectorItemFactoryBase<IItemViewModel, UiSliderItemFactoryDto> { }
    public interface IInspectorItemStringFactory : IInspectorItemFactoryBase<IItemViewModel, UiItemFactoryDto> { }
    public interface IInspectorItemVisibleSliderFactory : IInspectorItemFactoryBase<IItemViewModel, UiSliderItemFactoryDto> { }
    public interface IInspectorItemVisibleSliderGridFactory : IInspectorItemFactoryBase<IItemViewModel, UiDiscreteSliderItemFactoryDto> { }
    public interface IInspectorItemVisibleSliderSeismicFactory : IInspectorItemFactoryBase<IItemViewModel, UiDiscreteSliderItemFactoryDto> { }
    /// <summary>
    /// The Property kinds accept IPropertyItemViewModel rather than IItemViewModel.
    /// </summary>
    public interface IInspectorItemPropertyBoolFactory : IInspectorItemFactoryBase<IPropertyItemViewModel, UiItemFactoryDto> { }
    /// <summary>
    /// Unlike the other Property kinds, this one accepts IItemViewModel.
    /// </summary>
    public interface IInspectorItemPropertyColorSetFactory : IInspectorItemFactoryBase<IItemViewModel, UiDropDownItemFactoryDto> { }
    public interface IInspectorItemPropertyFloatFactory : IInspectorItemFactoryBase<IPropertyItemViewModel, UiItemFactoryDto> { }
    public interface IInspectorItemPropertyIntFactory : IInspectorItemFactoryBase<IPropertyItemViewModel, UiItemFactoryDto> { }
    public interface IInspectorItemPropertyLabelFactory : IInspectorItemFactoryBase<IPropertyItemViewModel, UiItemFactoryDto> { }
    public interface IInspectorItemPropertyNameFactory : IInspectorItemFactoryBase<IPropertyItemViewModel, UiDropDownItemFactoryDto> { }
    public interface IInspectorItemPropertyRangeFactory : IInspectorItemFactoryBase<IPropertyItemViewModel, UiItemPropertyRangeFactoryDto> { }
    public interface IInspectorItemPropertyStringFactory : IInspectorItemFactoryBase<IPropertyItemViewModel, UiItemFactoryDto> { }
}
