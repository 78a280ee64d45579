/*
 * Defines a command dto with no fields, plus its serializer. Serialize returns an empty array
 * whatever dto it is given, and Deserialize builds a new WellCalculateDLSCommandDto without
 * reading the data array.
 */
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Graphics;
using System.Collections.Generic;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Core.Commands.Dtos
{
    public class WellCalculateDLSCommandDto : ICommandDto
    {
    }

    public class WellCalculateDLSCommandDtoSerializer : ICommandDtoSerializer
    {
        public object[] Serialize(ICommandDto dto)
        {
            List<object> data = new List<object>();
            return data.ToArray();
        }

        public ICommandDto Deserialize(object[] data)
        {
            return new WellCalculateDLSCommandDto();
        }
    }
}
