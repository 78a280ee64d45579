/*
 * Sets any public property of an item view model by name, using reflection on the view model's
 * runtime type. The item comes from the current project by descriptor, the existing value is read
 * and cast to T, then the new value is converted to T and written. A missing view model or
 * property name is reported through the debug service and stops the command.
 */
using System;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Commands.CommandDtos;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;

namespace Talneto.LanraTix.Platform.Unity.Commands.CommandHandlers
{
    public class ItemPropertyCommandHandler<T> : CommandHandlerBase<ItemPropertyCommandDto<T>>
    {
        private readonly IProjectService m_projectService;
        private T m_previousValue;
        private readonly IDebugService m_debugService;

        public ItemPropertyCommandHandler()
        {
            m_projectService = ServiceContainer.Instance.GetService<IProjectService>();
            m_debugService = ServiceContainer.Instance.GetService<IDebugService>();
        }

        public override void Execute(ItemPropertyCommandDto<T> command)
        {
            SetValue(command.ItemDescriptor, command.PropertyName, command.Value);
        }

        private void SetValue(Core.Objects.ItemDescriptor itemDescriptor, string propertyName, T value)
        {
            // Null-conditional access sends a missing project service or project view model down
            // the same not-found path as an unknown descriptor.
            var viewModel = m_projectService?.ProjectViewModel?.FindItemViewModel(itemDescriptor);
            if (viewModel == null)
            {
                m_debugService.Message = "ViewModel not found";
                return;
            }
            
            var property = viewModel.GetType().GetProperty(propertyName);

            if(property == null)
            {
                m_debugService.Message = "Method not found with name:" + propertyName;
                return;
            }

            m_previousValue = (T)property.GetValue(viewModel, null);
            property.SetValue(viewModel, Convert.ChangeType(value, typeof(T)), null);
        }
    }
}
