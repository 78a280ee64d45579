/*
 * Handles an annotation-create command by turning its DTO into an Annotation and adding it to the
 * current project. The project service arrives through Zenject's injected Construct method, so
 * Execute relies on injection having run first. No undo step is defined for this command.
 */
using Talneto.LanraTix.Geology.Core.Commands.Dtos;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;

using System;
using Zenject;

namespace Talneto.LanraTix.Geology.Core.Commands.Handlers
{
    public class AnnotationCreateCommandHandler : CommandHandlerBase<AnnotationCreateCommandDto>
    {

        private IProjectService m_projectService;

        [Inject]
        private void Construct(IProjectService projectService)
        {
            m_projectService = projectService;
        }

        public override void Execute(AnnotationCreateCommandDto command)
        {

            // Rejects a null, empty or whitespace id before anything is built, so the project
            // never receives an annotation without an identifier.
            if (string.IsNullOrWhiteSpace(command.ItemId))
            {
                throw new InvalidOperationException("CommandDto needs to have a guid.");
            }

            Annotation annotation = new Annotation(command.ItemId)
            {
                Name = command.Name,
                Location = command.Location
            };

            m_projectService.Project.Add(annotation);
        }
    }
}
