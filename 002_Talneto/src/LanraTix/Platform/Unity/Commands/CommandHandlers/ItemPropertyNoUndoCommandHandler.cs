/*
 * Writes a public property of an item view model by name through reflection without recording the
 * previous value, and also implements ICommandGraphicsHandler. The view model is found in the
 * current project by descriptor; a missing view model or property name is reported through the
 * debug service's Message and nothing is written.
 */
using System;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Commands.CommandDtos;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;

namespace Talneto.LanraTix.Platform.Unity.Commands.CommandHandlers
{
    public class ItemPropertyNoUndoCommandHandler<T> : CommandHandlerBase<ItemPropertyNoUndoCommandDto<T>>, ICommandGraphicsHandler
    {
        private readonly IProjectService m_projectService;
        private readonly IDebugService m_debugService;

        public ItemPropertyNoUndoCommandHandler()
        {
            m_projectService = ServiceContainer.Instance.GetService<IProjectService>();
            m_debugService = ServiceContainer.Instance.GetService<IDebugService>();
        }

        public override void Execute(ItemPropertyNoUndoCommandDto<T> command)
        {
            SetValue(command.ItemDescriptor, command.PropertyName, command.Value);
        }

        private void SetValue(Core.Objects.ItemDescriptor itemDescriptor, string propertyName, T value)
        {
            // Unlike the null-conditional lookup in the undo-capable handler, this expects both
            // the project service and its project view model to be present.
            var viewModel = m_projectService.ProjectViewModel.FindItemViewModel(itemDescriptor);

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

            property.SetValue(viewModel, Convert.ChangeType(value, typeof(T)), null);
        }
    }
}
