using Talneto.LanraTix.Platform.AR.UIControl.Properties;
using Talneto.LanraTix.Platform.Unity.DisplaySettings;
using Talneto.LanraTix.Platform.Unity.Inspector;

namespace Talneto.LanraTix.Platform.AR.UIControl.DisplaySettings
{
    /// <summary>
    /// Loads and hands out different prefabs of ui assets needed for the
    /// display settings construction.
    /// </summary>
    public sealed class ARDisplaySettingsAssetFactoryService : DisplaySettingsAssetFactoryServiceBase
	{
        // Class constructor
        public ARDisplaySettingsAssetFactoryService()
        {
            //Replace bool factory with AR factory
            Register(typeof(IDisplaySettingsItemBoolFactory), typeof(ARDisplaySettingsItemBoolFactory));
            //Replace slider factory with AR factory
            Register(typeof(IDisplaySettingsItemSliderFactory), typeof(ARDisplaySettingsItemSliderFactory));
            
            // Registers the AR unit-system-name factory under its interface, so a later Register
            // for the same interface type would decide which factory is handed out.
            Register(typeof(IDisplaySettingsUnitSystemNameFactory), typeof(ARDisplaySettingsUnitSystemNameFactory));

            //Add color option
            Register(typeof(IDisplaySettingsItemColorFactory), typeof(ARDisplaySettingsColorFactory));
        }
    }
}
