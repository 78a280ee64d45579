/*
 * Describes a deviated well creation request with ItemId, Name, Location and a
 * TRAJECTORY_ALGORITHM. The serializer flattens it into an object array in that field order and
 * rebuilds it by reading the same order through one index passed by reference.
 */
using Talneto.LanraTix.Geology.Core.Services;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using System.Collections.Generic;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Core.Commands.Dtos
{
    [System.Serializable]
    public class WellCreateDeviatedCommandDto : IModelingCommandDto, ICommandDto
    {
        public string ItemId { get; set; }
        public string Name { get; set; }
        public Vector3 Location { get; set; }
        public TRAJECTORY_ALGORITHM Algorithm { get; set; }
    }

    public class WellCreateDeviatedCommandDtoSerializer : ICommandDtoSerializer
    {
        public object[] Serialize(ICommandDto dto)
        {
            WellCreateDeviatedCommandDto cmd = (WellCreateDeviatedCommandDto)dto;
            List<object> data = new List<object>();
            CommandSerializerHelper.Add(data, cmd.ItemId);
            CommandSerializerHelper.Add(data, cmd.Name);
            CommandSerializerHelper.Add(data, cmd.Location);
            // The enum is stored as its int value and Deserialize casts it back. C# does not check
            // that the int matches a defined TRAJECTORY_ALGORITHM member.
            CommandSerializerHelper.Add(data, (int)cmd.Algorithm);
            return data.ToArray();
        }

        public ICommandDto Deserialize(object[] data)
        {
            int index = 0;
            // Assignments in the initializer run in the order written, so they consume the array
            // in the Serialize order.
            return new WellCreateDeviatedCommandDto()
            {
                ItemId= CommandSerializerHelper.Get<string>(data, ref index), 
                Name= CommandSerializerHelper.Get<string>(data, ref index), 
                Location= CommandSerializerHelper.GetLocation(data, ref index), 
                Algorithm= (TRAJECTORY_ALGORITHM)CommandSerializerHelper.Get<int>(data, ref index),
            };
        }
    }
}
