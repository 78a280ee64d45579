/*
 * Sets a color property on the display service, chosen by name at run time through reflection,
 * after converting the command's color to Unity's color type. Both services are resolved once in
 * the constructor; an unknown property name is reported through the debug service's Message and
 * nothing is changed.
 */
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Graphics;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Commands.CommandDtos;
using Talneto.LanraTix.Platform.Unity.Extensions;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;

namespace Talneto.LanraTix.Platform.Unity.Commands.CommandHandlers
{
    public class DisplaySettingColorCommandHandler : CommandHandlerBase<DisplaySettingsColorCommandDto>
    {
        private Color m_previousValue;
        private readonly IDebugService m_debugService;
        private IDisplayService m_displayService;

        public DisplaySettingColorCommandHandler()
        {
            m_debugService = ServiceContainer.Instance.GetService<IDebugService>();
            m_displayService = ServiceContainer.Instance.GetService<IDisplayService>();
        }

        public override void Execute(DisplaySettingsColorCommandDto command)
        {
            SetValue(command.PropertyName, command.Value);
        }

        private void SetValue(string propertyName, Color value)
        {
            // GetProperty matches the public property name exactly, including case, so a misspelt
            // name takes the not-found path.
            var property = m_displayService.GetType().GetProperty(propertyName);

            if(property == null)
            {
                m_debugService.Message = "Property not found with name:" + propertyName;
                return;
            }
            
            m_previousValue = m_displayService.WireframeColor.ConvertToTalneto();
            
            // The setter receives the Unity color produced by ConvertToUnity, so the named
            // property must accept that type.
            property.SetValue(m_displayService, value.ConvertToUnity());
        }
    }
}
