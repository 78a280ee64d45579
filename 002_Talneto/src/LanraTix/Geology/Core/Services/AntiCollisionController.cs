/*
 * Sends a command that creates an anti-collision plane between two wellbores, each referred to by
 * a descriptor, under a newly generated item id. The dispatch is not awaited, so Calculate returns
 * before the command has run.
 */
using Talneto.LanraTix.Geology.Core.Commands.Dtos;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Objects;
using WellBore = Talneto.LanraTix.Geology.Core.Objects.WellBore;

namespace Talneto.LanraTix.Geology.Core.Services
{
    /// <summary>
    /// Creates the anti-collision plane between two wellbores through a command.
    /// </summary>
    public class AntiCollisionController : IAntiCollisionController
    {
        private readonly ICommandBusWithSync m_commandBus;

        public AntiCollisionController(ICommandBusWithSync commandBus)
        {
            m_commandBus = commandBus;
        }

        public void Calculate(WellBore firstWellBore, WellBore secondWellBore)
        {
            // Every call creates a new plane with a new id, even for a pair of wellbores that
            // already has one.
            m_commandBus.DispatchAsync(new AntiCollisionPlaneCreateCommandDto
            {
                ItemId = ItemId.NewItemId(),
                FirstWellBoreDescriptor = new ItemDescriptor(firstWellBore),
                SecondWellBoreDescriptor = new ItemDescriptor(secondWellBore)
            });
        }
    }
}
