/*
 * Describes inserting a target into a well item at Index with a Location and a
 * TRAJECTORY_ALGORITHM. The serializer writes ItemId, Index, Location and then the algorithm as an
 * int. Deserialize reads them back in that order through one index passed by reference.
 */
using Talneto.LanraTix.Geology.Core.Services;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using System.Collections.Generic;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Core.Commands.Dtos
{
    [System.Serializable]
    public class WellTargetInsertCommandDto : IModelingCommandDto, ICommandDto
    {
        public string ItemId { get; set; }
        public int Index { get; set; }
        public Vector3 Location { get; set; }
        public TRAJECTORY_ALGORITHM Algorithm { get; set; }
    }

    public class WellTargetInsertCommandDtoSerializer : ICommandDtoSerializer
    {
        public object[] Serialize(ICommandDto dto)
        {
            WellTargetInsertCommandDto cmd = (WellTargetInsertCommandDto)dto;
            List<object> data = new List<object>();
            
            CommandSerializerHelper.Add(data, cmd.ItemId);
            CommandSerializerHelper.Add(data, cmd.Index);
            CommandSerializerHelper.Add(data, cmd.Location);
            // Casting to int stores the enum's underlying number, and Deserialize casts it
            // straight back. Any int that arrives there becomes a TRAJECTORY_ALGORITHM value, even
            // if no member has that number.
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

            return new WellTargetInsertCommandDto()
            {
                ItemId= itemId, 
                Index= targetIndex, 
                Location= loc, 
                Algorithm= algorithm
            };
        }
    }
}
