/*
 * Forwards a data-value command to the generic command data service, which is looked up on each
 * call; the command's Value array is kept in a field before forwarding.
 */
using System;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Commands.CommandDtos;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;

namespace Talneto.LanraTix.Platform.Unity.Commands.CommandHandlers
{
    public class DataValueCommandDtoHandler : CommandHandlerBase<DataValueCommandDto>
    {
        private Object[] m_previousValue;
        public override void Execute(DataValueCommandDto command)
        {
            // Only the array reference is stored, so later changes to its elements show through
            // here.
            m_previousValue = command.Value;
            SetValue(command);
        }

        private void SetValue(DataValueCommandDto command) 
        {
            ServiceContainer.Instance.GetService<IGenericCommandDataService>().OnGetData(command);
        }
    }
}
