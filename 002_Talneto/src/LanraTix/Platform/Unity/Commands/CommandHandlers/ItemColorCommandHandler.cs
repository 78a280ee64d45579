/*
 * Changes an item's color: the item view model is found in the current project by its descriptor,
 * its old color is kept after conversion to the platform color type, and the command's color is
 * converted to Unity's type and assigned.
 */
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Graphics;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Commands.CommandDtos;
using Talneto.LanraTix.Platform.Unity.Extensions;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;

namespace Talneto.LanraTix.Platform.Unity.Commands.CommandHandlers
{
    public class ItemColorCommandHandler : CommandHandlerBase<ItemColorCommandDto>
    {
        private readonly IProjectService m_projectService;
        private Color PreviousValue { get; set; }

        public ItemColorCommandHandler()
        {
            m_projectService = ServiceContainer.Instance.GetService<IProjectService>();
        }

        public override void Execute(ItemColorCommandDto command)
        {
            SetValue(command.ItemDescriptor, command.Color);
        }

        private void SetValue(Core.Objects.ItemDescriptor itemDescriptor, Color color)
        {
            // Expects a loaded project view model; a descriptor that matches no item leaves
            // everything unchanged.
            var viewModel = m_projectService.ProjectViewModel.FindItemViewModel(itemDescriptor);

            if (viewModel != null)
            {
                PreviousValue = viewModel.Color.ConvertToTalneto();
                viewModel.Color = color.ConvertToUnity();
            }
        }
    }
}
