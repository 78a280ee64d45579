/*
 * Holds the fields of a side track well creation request: ItemId, Name, ParentWellBoreId,
 * TargetId, Location and a TRAJECTORY_ALGORITHM. The serializer converts them to and from a flat
 * object array for the command system. Serialize appends the six values in declaration order,
 * writing the enum as an int. Deserialize reads them back in that order with one index passed by
 * reference.
 */
using Talneto.LanraTix.Geology.Core.Services;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using System.Collections.Generic;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Core.Commands.Dtos
{
    public class WellCreateSideTrackCommandDto : IModelingCommandDto, ICommandDto
    {
        public string ItemId { get; set; }
        public string Name { get; set; }
        public string ParentWellBoreId { get; set; }
        public string TargetId { get; set; }
        public Vector3 Location { get; set; }
        public TRAJECTORY_ALGORITHM Algorithm { get; set; }
    }

    public class WellCreateSideTrackCommandDtoSerializer : ICommandDtoSerializer
    {
        public object[] Serialize(ICommandDto dto)
        {
            // A dto of another type throws InvalidCastException on this cast. A null dto fails on
            // the first property read.
            WellCreateSideTrackCommandDto cmd = (WellCreateSideTrackCommandDto)dto;
            List<object> data = new List<object>();
            CommandSerializerHelper.Add(data, cmd.ItemId);
            CommandSerializerHelper.Add(data, cmd.Name);
            CommandSerializerHelper.Add(data, cmd.ParentWellBoreId);
            CommandSerializerHelper.Add(data, cmd.TargetId);
            CommandSerializerHelper.Add(data, cmd.Location);
            CommandSerializerHelper.Add(data, (int)cmd.Algorithm);
            return data.ToArray();
        }

        public ICommandDto Deserialize(object[] data)
        {
            int index = 0;

            // Each field is read into a local first, in exactly the Serialize order. Because the
            // parent and target ids are both strings, swapping these two reads would still compile
            // but would silently exchange their values.
            string itemId = CommandSerializerHelper.Get<string>(data, ref index);
            string name = CommandSerializerHelper.Get<string>(data, ref index);
            string parentId = CommandSerializerHelper.Get<string>(data, ref index);
            string targetId = CommandSerializerHelper.Get<string>(data, ref index);
            Vector3 location = CommandSerializerHelper.GetLocation(data, ref index);
            TRAJECTORY_ALGORITHM algorithm = (TRAJECTORY_ALGORITHM)CommandSerializerHelper.Get<int>(data, ref index);

            return new WellCreateSideTrackCommandDto()
            {
                ItemId = itemId,
                Name = name,
                ParentWellBoreId = parentId,
                TargetId = targetId,
                Location = location,
                Algorithm = algorithm
            };
        }
    }
}
