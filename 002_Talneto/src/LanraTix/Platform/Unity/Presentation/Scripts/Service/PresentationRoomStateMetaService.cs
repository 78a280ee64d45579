/*
 * Holds a room state string and a voice recording reference, and persists them as a JSON
 * serialization handler. WriteCurrentMeta passes this object to the serialization service, and
 * Convert copies the fields into a DTO. ReadRecordingId has the service read a DTO and apply it
 * through ConvertBack before choosing which reference to return.
 */
using Assets.Talneto.LanraTixPlatform.Platform.Unity.Serialization;
using Talneto.LanraTix.Platform.Core.Cloud.Projects;
using Talneto.LanraTix.Platform.Core.Utils;
using Talneto.LanraTix.Platform.Unity.Serialization;
using System;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Presentation.Scripts.Service
{
    public class PresentationRoomStateMetaService : IPresentationRoomStateMetaService, IJSonSerializationHandler
    {
      public string? RoomState { get; set; }
      public string? VoiceRecordingTimelineID { get; set; }
      public string? VoiceRecordingSubPath { get; set; }

      private readonly ISerializationService m_serializationService;

      public PresentationRoomStateMetaService(ISerializationService serializationService)
      {
        m_serializationService = serializationService;
      }

      public void WriteCurrentMeta(string subFolder)
      {
        m_serializationService.WriteServiceDto(this, subFolder);
      }
    
      public string? ReadRecordingId(PresentationRoomState state, string readFolder, out AudioPathType type)
      {
        // The properties are overwritten from the stored data first, so the result reflects
        // readFolder rather than earlier values.
        m_serializationService.ReadServiceDto(this, readFolder, false);

        // A sub path takes priority. If both a sub path and a timeline ID are stored, the sub path
        // is returned as Subfolder. The timeline ID is returned as Cloud only when the sub path is
        // null or empty, and it may itself be empty.
        if (!string.IsNullOrEmpty(VoiceRecordingSubPath))
        {
          type = AudioPathType.Subfolder;
          return VoiceRecordingSubPath;
        }

        type = AudioPathType.Cloud;
        return VoiceRecordingTimelineID;
      }

      public void Reset()
      {
        // Values become empty strings rather than null; ReadRecordingId treats the two alike.
        RoomState = string.Empty;
        VoiceRecordingSubPath = string.Empty;
        VoiceRecordingTimelineID = string.Empty;
      }

      public Type GetDtoType()
      {
        return typeof(PresentationRoomStateMetaServiceSerializerDto);
      }

      public string ProvideID()
      {
        return "PresentationRoomStateMetaServiceSerializer";
      }

      public IDto Convert(IDto dto)
      {
        // A DTO of any other type throws InvalidCastException here.
        PresentationRoomStateMetaServiceSerializerDto metaDto = (PresentationRoomStateMetaServiceSerializerDto) dto;
        metaDto.RoomState = RoomState;
        metaDto.VoiceRecordingSubPath = VoiceRecordingSubPath;
        metaDto.VoiceRecordingTimelineID = VoiceRecordingTimelineID;
        return metaDto;
      }

      public void ConvertBack(object dto)
      {
        PresentationRoomStateMetaServiceSerializerDto metaDto = (PresentationRoomStateMetaServiceSerializerDto) dto;
        RoomState = metaDto.RoomState;
        VoiceRecordingSubPath = metaDto.VoiceRecordingSubPath;
        VoiceRecordingTimelineID = metaDto.VoiceRecordingTimelineID;
      }
    }
}
