/*
 * Changes which property an item displays: the item view model is looked up by descriptor and,
 * when it is a property item, its currently selected property name is kept before
 * SetSelectedProperty switches to the command's name.
 */
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Commands.CommandDtos;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;

namespace Talneto.LanraTix.Platform.Unity.Commands.CommandHandlers
{
    public class ItemPropertyNameCommandHandler : CommandHandlerBase<ItemPropertyNameCommandDto>
    {
        private readonly IProjectService m_projectService;
        private string PreviousValue { get; set; }

        public ItemPropertyNameCommandHandler()
        {
            m_projectService = ServiceContainer.Instance.GetService<IProjectService>();
        }

        public override void Execute(ItemPropertyNameCommandDto command)
        {
            SetValue(command.ItemDescriptor, command.PropertyName);
        }

        private void SetValue(ItemDescriptor itemDescriptor, string propertyName)
        {
            // The as-cast turns both a missing item and an item without selectable properties into
            // null, and either case makes the command do nothing.
            var viewModel = m_projectService.ProjectViewModel.FindItemViewModel(itemDescriptor) as IPropertyItemViewModel;

            if (viewModel != null)
            {
                PreviousValue = viewModel.SelectedPropertyName;
                viewModel.SetSelectedProperty(propertyName);
            }
        }
    }
}
