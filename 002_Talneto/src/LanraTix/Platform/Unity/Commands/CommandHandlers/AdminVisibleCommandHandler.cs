/*
 * Handles a command that shows or hides an admin view model: the project service is fetched once
 * at construction, and Execute sets the admin's ActiveSelf flag from the command's Visible value,
 * finding the admin by the command's Guid.
 */
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Commands.CommandDtos;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;

namespace Talneto.LanraTix.Platform.Unity.Commands.CommandHandlers
{
    public class AdminVisibleCommandHandler : CommandHandlerBase<AdminVisibleCommandDto>
    {
        private IProjectService m_projectService;
        
        public AdminVisibleCommandHandler()
        {
            m_projectService = ServiceContainer.Instance.GetService<IProjectService>();
        }

        public override void Execute(AdminVisibleCommandDto command)
        {
            // With no project view model there is no admin container to search, so the command is
            // dropped.
            if (m_projectService.ProjectViewModel == null)
            {
                return;
            }
            m_projectService.ProjectViewModel.AdminViewModelContainer.GetAdmin(command.Guid).ActiveSelf = command.Visible;
        }
    }
}
