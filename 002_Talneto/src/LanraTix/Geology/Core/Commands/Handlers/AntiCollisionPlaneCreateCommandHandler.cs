/*
 * Creates an anti-collision plane between two wellbores as an undoable command. DoExecute resolves
 * both wellbores from descriptors in the DTO, has AntiCollisionCalculator build the plane under
 * the command's ItemId and adds it to the project. UnExecute looks up that same id to remove the
 * item, so both steps must see the same ItemId.
 */
using Talneto.LanraTix.Geology.Core.Commands.Dtos;
using Talneto.LanraTix.Geology.Core.Logic;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Objects;

namespace Talneto.LanraTix.Geology.Core.Commands.Handlers
{
    class AntiCollisionPlaneCreateCommandHandler : CommandHandlerWithUndoBase<AntiCollisionPlaneCreateCommandDto>
    {
        public override void DoExecute(AntiCollisionPlaneCreateCommandDto command)
        {
            // The direct casts throw if a descriptor resolves to an item that is not a WellBore.
            var wb1 = (WellBore) m_projectService.Project.FindByDescriptor(command.FirstWellBoreDescriptor);
            var wb2 = (WellBore) m_projectService.Project.FindByDescriptor(command.SecondWellBoreDescriptor);

            IAntiCollisionPlane antiCollisionPlane = AntiCollisionCalculator.Calculate(command.ItemId, wb1, wb2);

            m_projectService.Project.Add(antiCollisionPlane);
        }

        public override void UnExecute(AntiCollisionPlaneCreateCommandDto command)
        {
            IItem antiCollisionPlane = m_projectService.Project.FindById(command.ItemId);
            // A missing item makes undo a no-op, so undoing twice, or after the plane was removed
            // elsewhere, does not throw.
            if (antiCollisionPlane != null)
                m_projectService.Project.Remove(antiCollisionPlane);
        }
    }
}
