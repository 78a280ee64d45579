/*
 * Describes adding a target to a well item at a given Index and Location with a
 * TRAJECTORY_ALGORITHM, and converts that request to and from a flat object array. Serialize
 * writes ItemId, Index, Location and the algorithm as an int, in that order. Deserialize reads
 * them in the same order through one index passed by reference.
 */
using Talneto.LanraTix.Geology.Core.Services;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using System.Collections.Generic;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Core.Commands.Dtos
{
    [System.Serializable]
    public class WellTargetAddCommandDto : IModelingCommandDto, ICommandDto
    {
        public string ItemId { get; set; }
        public int Index { get; set; }
        public Vector3 Location { get; set; }
        public TRAJECTORY_ALGORITHM Algorithm { get; set; }
    }

    public class WellTargetAddCommandDtoSerializer : ICommandDtoSerializer
    {
        public object[] Serialize(ICommandDto dto)
        {
            WellTargetAddCommandDto cmd = (WellTargetAddCommandDto)dto;
            List<object> data = new List<object>();
            CommandSerializerHelper.Add(data, cmd.ItemId);
            CommandSerializerHelper.Add(data, cmd.Index);
            CommandSerializerHelper.Add(data, cmd.Location);
            CommandSerializerHelper.Add(data, (int)cmd.Algorithm);
            return data.ToArray();
        }

        public ICommandDto Deserialize(object[] data)
        {
            int index = 0;
            // The array cursor is already called index, so the value read for the dto's Index goes
            // into targetIndex, which keeps the two apart until the dto is built.
            string itemId = CommandSerializerHelper.Get<string>(data, ref index);
            int targetIndex = CommandSerializerHelper.Get<int>(data, ref index);
            Vector3 loc = CommandSerializerHelper.GetLocation(data, ref index);
            TRAJECTORY_ALGORITHM algorithm = (TRAJECTORY_ALGORITHM)CommandSerializerHelper.Get<int>(data, ref index);
            
            return new WellTargetAddCommandDto()
            {
                ItemId= itemId, 
                Index= targetIndex, 
                Location= loc, 
                Algorithm= algorithm
            };
        }
    }
}
