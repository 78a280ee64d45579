/*
 * Holds the data for copying a well item and converts it to an object array and back. Serialize
 * writes OriginalItemID, ItemId, Name and the TargetIDs list in that order, and Deserialize reads
 * them in the same order through one index passed by reference.
 */
using System.Collections.Generic;
using Talneto.LanraTix.Platform.Core.CommandSystem;

namespace Talneto.LanraTix.Geology.Core.Commands.Dtos
{
    public class WellCopyCommandDto : IModelingCommandDto, ICommandDto
    {
        public string OriginalItemID { get; set; }
        public string ItemId { get; set; }
        public string Name { get; set; }
        public List<string> TargetIDs { get; set; }
    }

    public class WellCopyCommandDtoSerializer : ICommandDtoSerializer
    {
        public object[] Serialize(ICommandDto dto)
        {
            WellCopyCommandDto cmd = (WellCopyCommandDto)dto;
            List<object> data = new List<object>();
            CommandSerializerHelper.Add(data, cmd.OriginalItemID);
            CommandSerializerHelper.Add(data, cmd.ItemId);
            CommandSerializerHelper.Add(data, cmd.Name);
            CommandSerializerHelper.Add(data, cmd.TargetIDs);
            return data.ToArray();
        }

        public ICommandDto Deserialize(object[] data)
        {
            int index = 0;
            // Object initializer assignments run in the order they are written, so these reads
            // follow the Serialize order. Reordering these lines would shift every later field.
            return new WellCopyCommandDto()
            {
                OriginalItemID= CommandSerializerHelper.Get<string>(data, ref index), 
                ItemId= CommandSerializerHelper.Get<string>(data, ref index), 
                Name= CommandSerializerHelper.Get<string>(data, ref index), 
                TargetIDs= CommandSerializerHelper.GetList<string>(data, ref index), 
            };
        }
    }
}
