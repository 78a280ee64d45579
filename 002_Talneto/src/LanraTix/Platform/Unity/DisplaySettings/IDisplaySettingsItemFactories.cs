using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.UIControl;

namespace Talneto.LanraTix.Platform.Unity.DisplaySettings
{
    // The kinds of display-settings row. An app registers one factory class for each kind in its
    // display-settings asset factory service; the row is built by that class's Create.
    public interface IDisplaySettingsItemBoolFactory : IInspectorItemFactoryBase<IDisplayService, UiItemFactoryDto> { }
    public interface IDisplaySettingsItemColorFactory : IInspectorItemFactoryBase<IDisplayService, UiItemFactoryDto> { }
    public interface IDisplaySettingsItemSliderFactory : IInspectorItemFactoryBase<IDisplayService, UiSliderItemFactoryDto> { }
    public interface IDisplaySettingsRoomNameFactory : IInspectorItemFactoryBase<IDisplayService, UiDropDownItemFactoryDto> { }
    public interface IDisplaySettingsUnitSystemNameFactory : IInspectorItemFactoryBase<IDisplayService, UiDropDownItemFactoryDto> { }
}
