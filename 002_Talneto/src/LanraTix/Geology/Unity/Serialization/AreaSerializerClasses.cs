/*
 * Copies area view model state between view models and DTOs in both directions. The admin
 * serializer round-trips only the ActiveSelf flag through an AdminViewModelDto. The item
 * serializer copies name, visibility, transparency, opacity and color field by field.
 */
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels.Admins;
using Talneto.LanraTix.Platform.Unity.Serialization;
using Talneto.LanraTix.Platform.Unity.Serialization.Serializers;
using System;

namespace Talneto.LanraTix.Geology.Unity.Serialization
{
    public class AreaAdminViewModelSerializer : ISerializer<AreaAdminViewModel, AdminViewModelDto>
    {
        public void Convert(AreaAdminViewModel data, AdminViewModelDto dto) 
        { 
            dto.ActiveSelf = data.ActiveSelf;
        }
        public void ConvertBack(AreaAdminViewModel data, AdminViewModelDto dto) 
        {
            data.ActiveSelf = dto.ActiveSelf;
        }
    }
    public class AreaViewModelSerializer : ISerializer<AreaViewModel, AreaViewModelDto>
    {
        public void Convert(AreaViewModel data, AreaViewModelDto dto)
        {
            dto.Name = data.Name;
            dto.ActiveSelf = data.ActiveSelf;
            dto.Transparent = data.Transparent;
            dto.Opacity = data.Opacity;
            dto.Color = data.Color;
        }
        public void ConvertBack(AreaViewModel data, AreaViewModelDto dto)
        {
            data.Name = dto.Name;
            data.ActiveSelf = dto.ActiveSelf;
            data.Transparent = dto.Transparent;
            data.Opacity = dto.Opacity;
            data.Color = dto.Color;
        }
    }

    /// <summary>
    /// Declares no fields of its own, so every value the serializer reads and writes is inherited
    /// from ItemViewModelDto.
    /// </summary>
    [Serializable]
    public class AreaViewModelDto : ItemViewModelDto
    {
    }
}
