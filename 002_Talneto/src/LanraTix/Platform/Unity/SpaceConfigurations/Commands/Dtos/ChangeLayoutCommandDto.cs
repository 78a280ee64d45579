/*
 * Carries a layout index as a command and converts it to and from a flat object array for sending.
 * Serialize adds only Index and Deserialize reads it back from position 0, so the two must keep
 * the same field order.
 */
using System.Collections.Generic;
using Talneto.LanraTix.Platform.Core.CommandSystem;

namespace Talneto.LanraTix.Platform.Unity.SpaceConfigurations.Commands.Dtos
{
    /// <summary>
    /// Selects the room layout with this index, for every participant.
    /// </summary>
    public class ChangeLayoutCommandDto : ICommandDto
    {
        public int Index { get; set; }
    }

    public class ChangeLayoutCommandDtoSerializer : ICommandDtoSerializer
    {
        public object[] Serialize(ICommandDto dto)
        {
            var items = new List<object>();
            CommandSerializerHelper.Add(items, ((ChangeLayoutCommandDto)dto).Index);
            return items.ToArray();
        }

        public ICommandDto Deserialize(object[] data)
        {
            int index = 0;
            return new ChangeLayoutCommandDto { Index = CommandSerializerHelper.Get<int>(data, ref index) };
        }
    }
}
