/*
 * Holds the fields for creating a well item: an id, a name, a platform Color, a single Vector3
 * Location and a list of Vector3 Locations. The serializer converts them to and from a flat object
 * array. Serialize and Deserialize walk the five fields in the same order, and each value written
 * with Add is read back with the matching Get, GetColor, GetLocation or GetLocations call.
 */
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Graphics;
using System.Collections.Generic;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Core.Commands.Dtos
{
    public class WellCreateCommandDto : IModelingCommandDto, ICommandDto
    {
        public string ItemId { get; set; }
        public string Name { get; set; }
        public Talneto.LanraTix.Platform.Core.Graphics.Color Color { get; set; }
        public Vector3 Location { get; set; }
        public List<Vector3> Locations { get; set; }
    }

    public class WellCreateCommandDtoSerializer : ICommandDtoSerializer
    {
        public object[] Serialize(ICommandDto dto)
        {
            WellCreateCommandDto cmd = (WellCreateCommandDto)dto;
            List<object> data = new List<object>();
            CommandSerializerHelper.Add(data, cmd.ItemId);
            CommandSerializerHelper.Add(data, cmd.Name);
            CommandSerializerHelper.Add(data, cmd.Color);
            CommandSerializerHelper.Add(data, cmd.Location);
            CommandSerializerHelper.Add(data, cmd.Locations);
            return data.ToArray();
        }

        public ICommandDto Deserialize(object[] data)
        {
            int index = 0;
            // The initializer's assignments run top to bottom. That keeps the reads through the
            // shared index aligned with the Add calls in Serialize.
            return new WellCreateCommandDto()
            {
                ItemId= CommandSerializerHelper.Get<string>(data, ref index), 
                Name= CommandSerializerHelper.Get<string>(data, ref index), 
                Color= CommandSerializerHelper.GetColor(data, ref index), 
                Location= CommandSerializerHelper.GetLocation(data, ref index),
                Locations= CommandSerializerHelper.GetLocations(data, ref index), 
            };
        }
    }
}
