/*
 * Holds a request that names a well item, a position Index and a TRAJECTORY_ALGORITHM. The
 * serializer turns it into an object array of ItemId, Index and the algorithm as an int, in that
 * order. Deserialize reads the same three values back in order through one index passed by
 * reference, so both methods must change together.
 */
using Talneto.LanraTix.Geology.Core.Services;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using System.Collections.Generic;

namespace Talneto.LanraTix.Geology.Core.Commands.Dtos
{
    public class WellTargetDeleteCommandDto : IModelingCommandDto, ICommandDto
    {
        public string ItemId { get; set; }
        public int Index { get; set; }
        public TRAJECTORY_ALGORITHM Algorithm { get; set; }
    }

    public class WellTargetDeleteCommandDtoSerializer : ICommandDtoSerializer
    {
        public object[] Serialize(ICommandDto dto)
        {
            WellTargetDeleteCommandDto cmd = (WellTargetDeleteCommandDto)dto;
            
            List<object> data = new List<object>();
            CommandSerializerHelper.Add(data, cmd.ItemId);
            CommandSerializerHelper.Add(data, cmd.Index);
            CommandSerializerHelper.Add(data, (int)cmd.Algorithm);
            return data.ToArray();
        }

        public ICommandDto Deserialize(object[] data)
        {
            int index = 0;

            string itemId = CommandSerializerHelper.Get<string>(data, ref index);
            // Two ints follow the string: first the position, then the algorithm. Swapping these
            // two reads would still compile but would mix the values up.
            int targetIndex = CommandSerializerHelper.Get<int>(data, ref index);
            TRAJECTORY_ALGORITHM algorithm = (TRAJECTORY_ALGORITHM)CommandSerializerHelper.Get<int>(data, ref index);
            
            return new WellTargetDeleteCommandDto()
            {
                ItemId = itemId,
                Index = targetIndex,
                Algorithm = algorithm
            };
        }
    }
}
