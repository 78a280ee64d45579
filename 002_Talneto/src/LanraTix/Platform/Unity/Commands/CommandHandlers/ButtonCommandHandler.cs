/*
 * Applies a button command by looking up the named button and sending it the command's activated
 * state, with the lookup and the event both run on Unity's main thread.
 */
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Commands.CommandDtos;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Utils;

namespace Talneto.LanraTix.Platform.Unity.Commands.CommandHandlers
{
    public class ButtonCommandHandler : CommandHandlerBase<ButtonCommandDto>
    {

        private IButtonService m_buttonService;
        public override void Execute(ButtonCommandDto command)
        {
            // The button service is fetched on each Execute, before the main-thread callback that
            // reads it runs.
            m_buttonService = ServiceContainer.Instance.GetService<IButtonService>();
            UnityThreadHelperService.Instance.EnsureMainThread(() => SetButtonState(command));
        }

        private void SetButtonState(ButtonCommandDto command)
        {
            var button = m_buttonService.GetButtonFromCollection(command.ButtonName);
            // An unknown button name makes the command a no-op.
            if (button == null)
            {
                return;
            }
            button.SendButtonEvent(command.IsActivated);
        }
    }
}
