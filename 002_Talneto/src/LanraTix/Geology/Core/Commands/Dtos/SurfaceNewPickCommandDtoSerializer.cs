/*
 * Converts a SurfaceNewPickCommandDto to a flat object array and back. Serialize appends ItemId,
 * Location, Slice, Index and Id in that order through CommandSerializerHelper. Deserialize reads
 * them back with one index passed by reference, so both methods must list the fields in the same
 * order and pair each Add with its matching Get.
 */
using Talneto.LanraTix.Platform.Core.CommandSystem;
using System.Collections.Generic;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Core.Commands.Dtos
{
    public class SurfaceNewPickCommandDtoSerializer : ICommandDtoSerializer
    {
        public object[] Serialize(ICommandDto dto)
        {
            // A dto of any other type throws InvalidCastException here. A null dto passes the cast
            // and then fails with NullReferenceException on the first property read.
            SurfaceNewPickCommandDto cmd = (SurfaceNewPickCommandDto)dto;
            
            List<object> result = new List<object>(); 
            CommandSerializerHelper.Add(result, cmd.ItemId);
            CommandSerializerHelper.Add(result, cmd.Location);
            
            CommandSerializerHelper.Add(result, cmd.Slice);
            CommandSerializerHelper.Add(result, cmd.Index);
            
            CommandSerializerHelper.Add(result, cmd.Id);

            return result.ToArray();
        }

        public ICommandDto Deserialize(object[] data)
        {
            int index = 0;
            string itemId = CommandSerializerHelper.Get<string>(data, ref index);
            Vector3 loc = CommandSerializerHelper.GetLocation(data, ref index);
            int Slice = CommandSerializerHelper.Get<int>(data, ref index);
            int Index = CommandSerializerHelper.Get<int>(data, ref index);
            int Id = CommandSerializerHelper.Get<int>(data, ref index);

            return new SurfaceNewPickCommandDto()
            {
                ItemId = itemId,
                Location = loc,
                Slice = Slice,
                Index = Index,
                Id = Id
            };
        }
    }
}
