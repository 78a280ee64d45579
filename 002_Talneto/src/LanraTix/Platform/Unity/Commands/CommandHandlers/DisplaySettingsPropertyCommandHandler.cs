/*
 * Sets any display service property of type T by name through reflection, keeping the value it
 * held before the write. The command's PropertyName and Value flow through SetValue; a name with
 * no matching public property posts a message to the debug service and leaves the display
 * unchanged.
 */
using System;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Commands.CommandDtos;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;

namespace Talneto.LanraTix.Platform.Unity.Commands.CommandHandlers
{
    public class DisplaySettingsPropertyCommandHandler<T> : CommandHandlerBase<DisplaySettingsPropertyCommandDto<T>>
    {
        private T m_previousValue;
        private readonly IDebugService m_debugService;
        private IDisplayService m_displayService;

        public DisplaySettingsPropertyCommandHandler()
        {
            m_debugService = ServiceContainer.Instance.GetService<IDebugService>();
            m_displayService = ServiceContainer.Instance.GetService<IDisplayService>();
        }

        public override void Execute(DisplaySettingsPropertyCommandDto<T> command)
        {
            SetValue(command.PropertyName, command.Value);
        }

        private void SetValue(string propertyName, T value)
        {
            var property = m_displayService.GetType().GetProperty(propertyName);

            if(property == null)
            {
                m_debugService.Message = "Property not found with name:" + propertyName;
                return;
            }

            // The getter result is cast to T, so the named property must hold a T or this cast
            // fails before anything is written.
            m_previousValue = (T)property.GetValue(m_displayService, null);
            // Convert.ChangeType turns the value into a boxed T for the reflective setter; a value
            // that is neither a T nor IConvertible cannot be converted.
            property.SetValue(m_displayService, Convert.ChangeType(value, typeof(T)), null);
        }
    }
}
