/*
 * Sets a display service property of type T by name through reflection, the same way as the
 * undo-capable variant but without reading the old value first. Services are fetched once when the
 * handler is built; a missing property name yields a debug message and no write.
 */
using System;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Services;   
using Talneto.LanraTix.Platform.Unity.Commands.CommandDtos;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;

namespace Talneto.LanraTix.Platform.Unity.Commands.CommandHandlers
{
    public class DisplaySettingsPropertyNoUndoCommandHandler<T> : CommandHandlerBase<DisplaySettingsPropertyNoUndoCommandDto<T>>
    {
        private readonly IDebugService m_debugService;
        private IDisplayService m_displayService;

        public DisplaySettingsPropertyNoUndoCommandHandler()
        {
            m_debugService = ServiceContainer.Instance.GetService<IDebugService>();
            m_displayService = ServiceContainer.Instance.GetService<IDisplayService>();
        }

        public override void Execute(DisplaySettingsPropertyNoUndoCommandDto<T> command)
        {
            SetValue(command.PropertyName, command.Value);
        }

        private void SetValue(string propertyName, T value)
        {
            // The lookup runs on the runtime type of the display service, so properties declared
            // only on the concrete class are found too.
            var property = m_displayService.GetType().GetProperty(propertyName);

            if(property == null)
            {
                m_debugService.Message = "Property not found with name:" + propertyName;
                return;
            }

            property.SetValue(m_displayService, Convert.ChangeType(value, typeof(T)), null);
        }
    }
}
