/*
 * Copies the three meta fields between a PresentationRoomStateMetaService and its DTO, in both
 * directions, the same way as that service's own Convert and ConvertBack. The DTO is a plain
 * holder with public fields.
 */
using System;
using Assets.Talneto.LanraTixPlatform.Platform.Unity.Serialization;
using Talneto.LanraTix.Platform.Unity.Serialization;

namespace Talneto.LanraTix.Platform.Unity.Presentation.Scripts.Service
{
  public class PresentationRoomStateMetaServiceSerializer : ISerializer<PresentationRoomStateMetaService, PresentationRoomStateMetaServiceSerializerDto>
  {
    public void Convert(PresentationRoomStateMetaService data, PresentationRoomStateMetaServiceSerializerDto dto)
    {
      dto.RoomState = data.RoomState;
      dto.VoiceRecordingSubPath = data.VoiceRecordingSubPath;
      dto.VoiceRecordingTimelineID = data.VoiceRecordingTimelineID;
    }

    public void ConvertBack(PresentationRoomStateMetaService data, PresentationRoomStateMetaServiceSerializerDto dto)
    {
      data.RoomState = dto.RoomState;
      data.VoiceRecordingSubPath = dto.VoiceRecordingSubPath;
      data.VoiceRecordingTimelineID = dto.VoiceRecordingTimelineID;
    }
  }

  /// <summary>
  /// The attribute and public fields let Unity's serializer write and read these values.
  /// </summary>
  [System.Serializable]
  public class PresentationRoomStateMetaServiceSerializerDto : IDto
  {
    public string? RoomState;
    public string? VoiceRecordingSubPath;
    public string? VoiceRecordingTimelineID;
  }
}
