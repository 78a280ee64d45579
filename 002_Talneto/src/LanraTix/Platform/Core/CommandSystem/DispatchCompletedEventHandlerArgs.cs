/*
 * Event data for a finished command dispatch: the command and its handler are fixed at
 * construction, while Item has a public setter and can be filled in after construction.
 */
using System;
using Talneto.LanraTix.Platform.Core.Objects;

namespace Talneto.LanraTix.Platform.Core.CommandSystem
{
    public class DispatchCompletedEventHandlerArgs : EventArgs
    {
        public ICommandHandler Handler { get; }
        public ICommandDto CommandDto { get; }
        public IItem Item { get; set; }

        public DispatchCompletedEventHandlerArgs(ICommandDto commandDto, ICommandHandler handler)
        {
            CommandDto = commandDto;
            Handler = handler;
        }
    }
}
