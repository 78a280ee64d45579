/*
 * Describes moving the target at TargetIndex of a well item to a new Location under a
 * TRAJECTORY_ALGORITHM. The serializer flattens it to an object array of ItemId, TargetIndex,
 * Location and the algorithm as an int. Deserialize reads the four values in the same order
 * through one index passed by reference, so the two methods must stay in step.
 */
using Talneto.LanraTix.Geology.Core.Services;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using System.Collections.Generic;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Core.Commands.Dtos
{
    public class WellTargetMoveCommandDto : IModelingCommandDto, ICommandDto
    {
        public string ItemId { get; set; }
        public int TargetIndex { get; set; }
        public Vector3 Location { get; set; }
        public TRAJECTORY_ALGORITHM Algorithm { get; set; }
    }

    public class WellTargetMoveCommandDtoSerializer : ICommandDtoSerializer
    {
        public object[] Serialize(ICommandDto dto)
        {
            // Any dto not of this type throws InvalidCastException. A null dto passes the cast and
            // then fails with NullReferenceException on the first property read.
            WellTargetMoveCommandDto cmd = (WellTargetMoveCommandDto)dto;
            List<object> data = new List<object>();
            
            CommandSerializerHelper.Add(data, cmd.ItemId);
            CommandSerializerHelper.Add(data, cmd.TargetIndex);
            CommandSerializerHelper.Add(data, cmd.Location);
            CommandSerializerHelper.Add(data, (int)cmd.Algorithm);
            return data.ToArray();
        }

        public ICommandDto Deserialize(object[] data)
        {
            int index = 0;

            string itemId = CommandSerializerHelper.Get<string>(data, ref index);
            int targetIndex = CommandSerializerHelper.Get<int>(data, ref index);
            Vector3 loc = CommandSerializerHelper.GetLocation(data, ref index);
            TRAJECTORY_ALGORITHM algorithm = (TRAJECTORY_ALGORITHM)CommandSerializerHelper.Get<int>(data, ref index);
            
            return new WellTargetMoveCommandDto()
            {
                ItemId = itemId,
                TargetIndex = targetIndex,
                Location = loc,
                Algorithm = algorithm
            };
        }
    }
}
