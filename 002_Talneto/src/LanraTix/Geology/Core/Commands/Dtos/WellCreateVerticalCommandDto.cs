/*
 * Carries a vertical well creation request (ItemId, Name, TargetId and a Vector3 Location) and
 * converts it to and from an object array. Serialize appends the four values in that order, and
 * Deserialize consumes them in the same order through one index passed by reference. A new field
 * must therefore go at the same position in both methods.
 */
using Talneto.LanraTix.Platform.Core.CommandSystem;
using System.Collections.Generic;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Core.Commands.Dtos
{
    public class WellCreateVerticalCommandDto : IModelingCommandDto, ICommandDto
    {
        public string ItemId { get; set; }
        public string Name { get; set; }
        public string TargetId { get; set; }
        public Vector3 Location { get; set; }
    }

    public class WellCreateVerticalCommandDtoSerializer : ICommandDtoSerializer
    {
        public object[] Serialize(ICommandDto dto)
        {
            WellCreateVerticalCommandDto cmd = (WellCreateVerticalCommandDto)dto;
            List<object> data = new List<object>();
            CommandSerializerHelper.Add(data, cmd.ItemId);
            CommandSerializerHelper.Add(data, cmd.Name);
            CommandSerializerHelper.Add(data, cmd.TargetId);
            CommandSerializerHelper.Add(data, cmd.Location);
            return data.ToArray();
        }

        public ICommandDto Deserialize(object[] data)
        {
            int index = 0;
            // Initializer assignments run in the order written, which keeps the three string reads
            // from swapping places.
            return new WellCreateVerticalCommandDto()
            {
                ItemId= CommandSerializerHelper.Get<string>(data, ref index), 
                Name= CommandSerializerHelper.Get<string>(data, ref index), 
                TargetId= CommandSerializerHelper.Get<string>(data, ref index), 
                Location= CommandSerializerHelper.GetLocation(data, ref index),
            };
        }
    }
}
