/*
 * Handles the layout command by passing its index to the room layout service through
 * UnityThreadHelperService's EnsureMainThread.
 */
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.SpaceConfigurations.Commands.Dtos;
using Talneto.LanraTix.Platform.Unity.Utils;

namespace Talneto.LanraTix.Platform.Unity.SpaceConfigurations.Commands.Handlers
{
    /// <summary>
    /// Applies a layout change on the main thread.
    /// </summary>
    public class ChangeLayoutCommandHandler : CommandHandlerBase<ChangeLayoutCommandDto>
    {
        private readonly IRoomLayoutService m_roomLayoutService;

        public ChangeLayoutCommandHandler()
        {
            // The service is looked up once, when the handler is built, so it must already be
            // registered in ServiceContainer by then.
            m_roomLayoutService = ServiceContainer.Instance.GetService<IRoomLayoutService>();
        }

        public override void Execute(ChangeLayoutCommandDto command)
        {
            // The index is passed on unchecked; what an out-of-range value does is left to
            // ChangeConfiguration.
            Singleton<UnityThreadHelperService>.Instance.EnsureMainThread(() => m_roomLayoutService.ChangeConfiguration(command.Index));
        }
    }
}
