/*
 * Round-trips the 3D control service's mode through a serializable DTO. Convert reads
 * Control3DService.Mode into the DTO, and ConvertBack writes it back to the service.
 */
using Assets.Talneto.LanraTixPlatform.Platform.Unity.Serialization;
using Talneto.LanraTix.Platform.Unity.Serialization;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using System;

namespace Talneto.LanraTix.Geology.Unity.Serialization
{
    public class Control3DServiceSerializer : ISerializer<Control3DService, Control3DServiceDto>
    {
        public void Convert(Control3DService service, Control3DServiceDto dto)
        {
            dto.Control3DMode = service.Mode;
        }

        public void ConvertBack(Control3DService service, Control3DServiceDto dto)
        {
            service.Mode = dto.Control3DMode;
        }
    }

    [Serializable]
    public class Control3DServiceDto : IDto
    {
        /// <summary>
        /// Control3DServiceSerializer writes and reads this field through the service's Mode
        /// property.
        /// </summary>
        public Control3DMode Control3DMode;
        public bool IsLocked;
        public bool Allow3DRotation;
    }
}
