using Talneto.LanraTix.Geology.Core.Commands.Dtos;
using Talneto.LanraTix.Platform.Core.CommandSystem;

namespace Talneto.LanraTix.Geology.Core.Services
{
    /// <summary>
    /// Asks every participant to derive the dog-leg severity logs of the current wells.
    /// </summary>
    public class WellDLSController : IWellDLSController
    {
        private readonly ICommandBusWithSync m_commandBus;

        public WellDLSController(ICommandBusWithSync commandBus)
        {
            m_commandBus = commandBus;
        }

        public void Calculate()
        {
            m_commandBus.DispatchAsync(new WellCalculateDLSCommandDto());
        }
    }
}
