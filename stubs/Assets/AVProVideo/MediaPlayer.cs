// Stand-in for RenderHeads.Media.AVProVideo.MediaPlayer (AVPro Video): no video is decoded; opening an existing file reads its
// duration from the MP4/QuickTime movie header and reports it ready and its first frame from the next Update, a missing one
// reports a load error; playback state is kept by Control, whose time advances with the frame time while playing.
using System.IO;
using System.Text;
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    public class MediaPlayer : MonoBehaviour
    {
        private readonly MediaControl m_control = new MediaControl();
        private bool m_pendingOpen;
        private bool m_pendingOk;

        public MediaPlayerEvent Events { get; } = new MediaPlayerEvent();
        public IMediaControl Control => m_control;
        public IMediaInfo Info => m_control;
        public float AudioVolume { get; set; } = 1f;
        public bool AutoStart { get; set; } = true;
        public float PlaybackRate { get; set; } = 1f;

        public bool OpenMedia(MediaPath path, bool autoPlay = true)
        {
            var full = path.GetResolvedFullPath();
            m_pendingOk = File.Exists(full) || full.Contains("://");
            m_pendingOpen = true;
            m_control.Reset(m_pendingOk && autoPlay, File.Exists(full) ? ReadDuration(full) : 0);
            return m_pendingOk;
        }

        public void Play() => m_control.Playing = true;
        public void Pause() => m_control.Playing = false;
        public void CloseMedia() => m_control.Reset(false);
        public void ForceDispose() => m_pendingOpen = false;

        private void Update()
        {
            if (!m_pendingOpen)
            {
                m_control.Advance(Time.deltaTime * PlaybackRate);
                return;
            }
            m_pendingOpen = false;
            if (!m_pendingOk)
            {
                Events.Invoke(this, MediaPlayerEvent.EventType.Error, ErrorCode.LoadFailed);
                return;
            }
            Events.Invoke(this, MediaPlayerEvent.EventType.MetaDataReady, ErrorCode.None);
            Events.Invoke(this, MediaPlayerEvent.EventType.ReadyToPlay, ErrorCode.None);
            Events.Invoke(this, MediaPlayerEvent.EventType.FirstFrameReady, ErrorCode.None);
            if (m_control.Playing) Events.Invoke(this, MediaPlayerEvent.EventType.Started, ErrorCode.None);
        }

        // The clip's length in seconds from the file's movie header (box moov/mvhd: duration over timescale); 0 without one.
        private static double ReadDuration(string path)
        {
            using var reader = new BinaryReader(File.OpenRead(path));
            return ReadDuration(reader, reader.BaseStream.Length);
        }

        // Walks the boxes up to end (each a big-endian size, 1 for a 64-bit size after the type, 0 for "to the end", and a
        // four-letter type), into moov, to its mvhd (version 1 holds 64-bit times and duration).
        private static double ReadDuration(BinaryReader reader, long end)
        {
            while (reader.BaseStream.Position + 8 <= end)
            {
                var start = reader.BaseStream.Position;
                var size = BigEndian(reader, 4);
                var type = Encoding.ASCII.GetString(reader.ReadBytes(4));
                if (size == 1) size = BigEndian(reader, 8);
                else if (size == 0) size = end - start;
                if (size < 8 || start + size > end) return 0;
                if (type == "moov") return ReadDuration(reader, start + size);
                if (type == "mvhd")
                {
                    var version = reader.ReadByte();
                    reader.ReadBytes(version == 1 ? 3 + 16 : 3 + 8);
                    var timescale = BigEndian(reader, 4);
                    var duration = BigEndian(reader, version == 1 ? 8 : 4);
                    return timescale > 0 ? (double)duration / timescale : 0;
                }
                reader.BaseStream.Position = start + size;
            }
            return 0;
        }

        private static long BigEndian(BinaryReader reader, int bytes)
        {
            long value = 0;
            for (var i = 0; i < bytes; i++) value = value << 8 | reader.ReadByte();
            return value;
        }
    }
}
