/*
 * Applies a clipping-tool command on Unity's main thread: the command's numeric Shape is cast to a
 * clipping shape type and handed to the service, then the clipping side is set from the command.
 */
using Talneto.LanraTix.Geology.Unity.Services;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Commands.CommandDtos;
using Talneto.LanraTix.Platform.Unity.Utils;

namespace Talneto.LanraTix.Platform.Unity.Commands.CommandHandlers
{
    public class ClippingToolCommandHandler : CommandHandlerBase<ClippingToolsCommandDto>
    {
        private IClippingToolService m_clippingToolService;

        public override void Execute(ClippingToolsCommandDto command)
        {
            UnityThreadHelperService.Instance.EnsureMainThread(() => SetClippingTool(command));
        }

        private void SetClippingTool(ClippingToolsCommandDto command)
        {
            // This runs inside the main-thread callback, so the service is looked up at that point
            // rather than when Execute is called.
            m_clippingToolService = ServiceContainer.Instance.GetService<IClippingToolService>();
            m_clippingToolService.SetAndSyncClippingShape((ClippingShapeType) command.Shape, false);
            m_clippingToolService.ClippingSide = command.Side;
        }
    }
}
