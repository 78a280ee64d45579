/*
 * Switches the color set of an item's selected property: the item is looked up by descriptor, cast
 * to a property item view model, and the selected property's ColorSet string is saved and then
 * replaced.
 */
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Commands.CommandDtos;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;

namespace Talneto.LanraTix.Platform.Unity.Commands.CommandHandlers
{
    public class ItemColorSetCommandHandler : CommandHandlerBase<ItemColorSetCommandDto>
    {
        private readonly IProjectService m_projectService;
        private string PreviousValue { get; set; }

        public ItemColorSetCommandHandler()
        {
            m_projectService = ServiceContainer.Instance.GetService<IProjectService>();
        }

        public override void Execute(ItemColorSetCommandDto command)
        {
            SetValue(command.ItemDescriptor, command.ColorSet);
        }

        private void SetValue(Core.Objects.ItemDescriptor itemDescriptor, string colorSet)
        {
            // A direct cast is used, so the found item must be a property item view model; a null
            // lookup result casts to null and is skipped below.
            var propertyItem = (IPropertyItemViewModel)m_projectService.ProjectViewModel.FindItemViewModel(itemDescriptor);

            if (propertyItem != null)
            {
                PreviousValue = propertyItem.GetSelectedProperty().ColorSet;
                propertyItem.GetSelectedProperty().ColorSet = colorSet;
            }
        }
    }
}
