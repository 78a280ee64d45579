/*
 * Carries a request to regenerate a well item with a chosen TRAJECTORY_ALGORITHM. The serializer
 * flattens it as the ItemId string followed by the algorithm as an int. Deserialize reads the same
 * values in order through one index passed by reference.
 */
using Talneto.LanraTix.Geology.Core.Services;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using System.Collections.Generic;

namespace Talneto.LanraTix.Geology.Core.Commands.Dtos
{
    public class WellRegenerateCommandDto : IModelingCommandDto, ICommandDto
    {
        public string ItemId { get; set; }
        public TRAJECTORY_ALGORITHM Algorithm { get; set; }
    }

    public class WellRegenerateCommandDtoSerializer : ICommandDtoSerializer
    {
        public object[] Serialize(ICommandDto dto)
        {
            WellRegenerateCommandDto cmd = (WellRegenerateCommandDto)dto;
            List<object> data = new List<object>();
            CommandSerializerHelper.Add(data, cmd.ItemId);
            CommandSerializerHelper.Add(data, (int)cmd.Algorithm);
            return data.ToArray();
        }

        public ICommandDto Deserialize(object[] data)
        {
            int index = 0;
            
            string itemId = CommandSerializerHelper.Get<string>(data, ref index);
            // The int is cast back to the enum without a range check, so an unknown number yields
            // an unnamed TRAJECTORY_ALGORITHM value instead of an error.
            TRAJECTORY_ALGORITHM algorithm = (TRAJECTORY_ALGORITHM)CommandSerializerHelper.Get<int>(data, ref index);
            
            return new WellRegenerateCommandDto()
            {
                ItemId = itemId,
                Algorithm = algorithm
            };
        }
    }
}
