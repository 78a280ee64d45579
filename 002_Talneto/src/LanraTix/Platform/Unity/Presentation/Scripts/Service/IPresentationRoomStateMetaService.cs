using Talneto.LanraTix.Platform.Core.Services.Interfaces;

namespace Talneto.LanraTix.Platform.Unity.Presentation.Scripts.Service
{
    /// <summary>
    /// Reads and writes meta data for recordings in the audio and image subfolders.
    /// </summary>
    public interface IPresentationRoomStateMetaService : IService
    {
        string RoomState { get; set; }

        string VoiceRecordingTimelineID { get; set; }

        string VoiceRecordingSubPath { get; set; }

        // Write Meta to Audio and Image subfolder. on presentation manager destroyed

        void WriteCurrentMeta(string subFolder);

        /// <summary>
        /// The out type says whether the recording was found in the cloud or in a subfolder.
        /// </summary>
        string ReadRecordingId(PresentationRoomState state, string readFolder, out AudioPathType type);
    }
}
